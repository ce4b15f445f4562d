/*
 * Holds the values of one inquiry exactly as passed to the constructor, with no parsing or checks,
 * keeping a reference to the product given.
 */
namespace ChatAPI.Connector
{
	public class InqData
	{
		public long TrxId;
		public Product Product;
		public string Period;
		public string Destination;
		public string HpCustomer;

		public InqData(long trxId, Product product, string period, string destination, string hpCustomer)
		{
			TrxId = trxId;
			Product = product;
			Period = period;
			Destination = destination;
			HpCustomer = hpCustomer;
		}
	}
}
