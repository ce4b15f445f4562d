/*
 * Reads a booking reply from five array entries; numbers that fail to parse stay 0, and fewer than
 * five entries throw.
 */
namespace ChatAPI.Connector
{
	public class BookResult
	{
		public long TrxId;
		public int VendorType;
		public int BookType;
		public int BookStatus;

		public string Data;

		public BookResult(string[] data)
		{
			long.TryParse(data[0], out TrxId);
			int.TryParse(data[1], out VendorType);
			int.TryParse(data[2], out BookType);
			int.TryParse(data[3], out BookStatus);
			Data = data[4];
		}
	}
}
