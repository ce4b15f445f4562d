/*
 * Reads one product from five consecutive entries starting at index, so one array can hold many
 * products; a price or category that fails to parse becomes 0.
 */
namespace ChatAPI.Connector
{
	public class Product
	{
		public string Provider;
		public string Desc;
		public string Code;
		public int Price;
		public int Category;

		public Product(string[] data, int index)
		{
			Provider = data[index];
			Desc = data[index + 1];
			Code = data[index + 2];
			int.TryParse(data[index + 3], out Price);
			int.TryParse(data[index + 4], out Category);
		}

		public override string ToString()
		{
			return Desc;
		}
	}
}
