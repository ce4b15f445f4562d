/*
 * Groups products under a provider name; the list starts empty and ToString returns the name.
 */
using System.Collections.Generic;

namespace ChatAPI.Connector
{
	public class Provider
	{
		public List<Product> ListProduct;

		public readonly string Name;

		public Provider(string name)
		{
			Name = name;
			ListProduct = new List<Product>();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
