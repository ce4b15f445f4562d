/*
 * Holds one transaction record whose status code picks a label from m_status and drives the
 * receipt and status-check flags.
 */
using System;

namespace ChatAPI.Connector
{
	public class TrxData
	{
		public DateTime Date;
		public long TrxId;
		public string Destination;
		public string Description;
		public string Price;
		public int TrxStatus;
		public string HtmlStruk;

		public TrxData(DateTime date)
		{
			Date = date;
			// A new record starts at status 4, which is labelled Informasi.
			TrxStatus = 4;
		}

		public bool IsStrukAvailable
		{
			get { return TrxStatus == 0;
		}
		}

		public bool EnableCheckStatus
		{
			get { return TrxStatus == 1;
		}
		}

		public string GetDate()
		{
			return Date.ToString("dd/MM/yy HH:mm:ss");
		}

		public string GetStruk()
		{
			if (!string.IsNullOrEmpty(HtmlStruk))
				return HtmlStruk;
			else
				return Description;
		}

		private static readonly string[] m_status = { "SUKSES", "PENDING", "GAGAL", "Hubungi CS", "Informasi" };

		public string GetStatus()
		{
			// Codes outside the table, such as 7, come back as "RC 7".
			if (TrxStatus < 0 || TrxStatus >= m_status.Length)
				return "RC " + TrxStatus;

			return m_status[TrxStatus];
		}
	}
}
