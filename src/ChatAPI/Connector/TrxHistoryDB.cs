/*
 * Keeps transaction history in a DynamicBlockDB file, turning each TrxData into a block and back.
 * It offers lookups by id, by text and by day, plus status updates from a TrxResult. The
 * constructor loads all blocks, and the searches walk m_blocks in order.
 */
using System;
using System.Collections.Generic;

namespace ChatAPI.Connector
{
	public class TrxHistoryDB : DynamicBlockDB<TrxData>
	{
		public TrxHistoryDB(string fileName) : base(fileName)
		{
			LoadBlocks();
		}

		protected override TrxData TransformBlock(byte[] block, int index, int count)
		{
			var deserializer = new Deserializer(block, index, count);

			DateTime date = default(DateTime);
			if (!deserializer.Extract(ref date))
				return null;

			var result = new TrxData(date);

			// Fields must be read in the order the serializer below writes them; any failed read
			// drops the whole block by returning null.
			if (!deserializer.Extract(ref result.TrxId) ||
				!deserializer.Extract(ref result.Destination) ||
				!deserializer.Extract(ref result.Description) ||
				!deserializer.Extract(ref result.Price) ||
				!deserializer.Extract(ref result.TrxStatus) ||
				!deserializer.Extract(ref result.HtmlStruk))
				return null;
	
			return result;
		}

		protected override byte[] TransformBlock(TrxData value)
		{
			var serializer = new Serializer();

			serializer.Add(value.Date);
			serializer.Add(value.TrxId);
			serializer.Add(Util.GuardValue(value.Destination));
			serializer.Add(Util.GuardValue(value.Description));
			serializer.Add(Util.GuardValue(value.Price));
			serializer.Add(value.TrxStatus);
			serializer.Add(Util.GuardValue(value.HtmlStruk));

			return serializer.ToArray();
		}

		/// <summary>
		/// Linear scan that returns the first record with the id, or -1.
		/// </summary>
		public int FindTrxIndexById(long trxId)
		{
			var blocks = m_blocks;
			for (int i = 0; i < blocks.Count; i++)
			{
				if (blocks[i].TrxId == trxId)
					return i;
			}

			return -1;
		}

		public TrxData FindTrxById(long trxId)
		{
			int index = FindTrxIndexById(trxId);
			if (index < 0)
				return null;
	
			return this[index];
		}

		public List<TrxData> FindTrxByAny(string any)
		{
			// Null or blank text returns null rather than an empty list.
			if (any == null)
				return null;
			
			any = any.Trim();
			if (any.Length == 0)
				return null;

			var result = new List<TrxData>();

			foreach (var trx in m_blocks)
			{
				if (trx.Destination != null && trx.Destination.IndexOf(any, StringComparison.InvariantCultureIgnoreCase) >= 0 ||
					trx.Description != null && trx.Description.IndexOf(any, StringComparison.InvariantCultureIgnoreCase) >= 0)
					result.Add(trx);
			}
			
			return result;
		}

		private static DateTime MakeShort(DateTime date)
		{
			// Keeps only the day with a two-digit year: 2024-05-01 10:30 becomes year 24, May 1,
			// so records match by calendar day, and 1924 matches 2024 too.
			return new DateTime(date.Year % 100, date.Month, date.Day);
		}

		public List<TrxData> FindTrxByDate(DateTime date)
		{
			date = MakeShort(date);

			var result = new List<TrxData>();

			foreach (var trx in m_blocks)
			{
				if (MakeShort(trx.Date) == date)
					result.Add(trx);
			}

			return result;
		}

		public TrxData Update(TrxResult result)
		{
			int index = FindTrxIndexById(result.TrxId);
			if (index < 0)
				return null;

			var find = m_blocks[index];
			find.TrxStatus = result.TrxStatus;
			find.Description = result.Description;
			find.HtmlStruk = result.HtmlStruk;

			// Price is overwritten only when the result carries a positive value; a missing price
			// parses to 0 and keeps the stored one.
			if (result.Price > 0)
				find.Price = result.Price.ToString();

			// Assigns the changed record back through the base indexer; an unknown id leaves the
			// history untouched and returns null.
			this[index] = find;
			return find;
		}
	}
}
