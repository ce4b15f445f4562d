/*
 * Parses a transaction result from four or five entries. An unparsable status becomes 3, which
 * TrxData labels Hubungi CS, and a missing fifth entry leaves the price at 0.
 */
namespace ChatAPI.Connector
{
	public class TrxResult
	{
		public long TrxId;
		public int TrxStatus;
		public string Description;
		public string HtmlStruk;
		public int Price;

		public TrxResult(string[] data)
		{
			long.TryParse(data[0], out TrxId);
			TrxStatus = 3;
			if (int.TryParse(data[1], out int status))
				TrxStatus = status;
			Description = data[2];
			HtmlStruk = data[3];

			if (data.Length >= 5)
			{
				int.TryParse(data[4], out Price);
			}
		}
	}
}
