/*
 * Defines three static catalogs of product types (prepaid, postpaid and ticket) and sorts a
 * product list into them. Populate empties every type's providers, then routes each product by
 * category range to a catalog, by exact category to a type, and by provider name to a Provider.
 * These arrays are shared static state, so each Populate call replaces the previous grouping.
 */
using System.Collections.Generic;

namespace ChatAPI.Connector
{
	public class TypeProduct
	{
		public readonly int Category;
		public readonly string Name;
		public readonly string DestinationText;
		public readonly List<Provider> ListProvider;

		/// <summary>
		/// Numbers types consecutively from index, so Postpaid runs from 101 PLN to 107 Finance;
		/// destText needs at least as many entries as names.
		/// </summary>
		private static TypeProduct[] CreateType(string[] names, string[] destText, int index)
		{
			var result = new TypeProduct[names.Length];

			for (int i = 0; i < names.Length; i++)
			{
				result[i] = new TypeProduct(index++, names[i], destText[i]);
			}

			return result;
		}

		public static readonly TypeProduct[] Prepaid = CreateType(new string[] {
			"Pulsa", "Token PLN", "Voucher Game", "Voucher TV Berlangganan"
		}, new string[] {
			"No HP", "No Meter / ID Pelanggan", "No HP Konsumen", "ID Pelanggan"
		}, 1);

		public static readonly TypeProduct[] Postpaid = CreateType(new string[] {
			"PLN", "TELKOM", "PDAM", "TV Berlangganan", "BPJS", "HP Pascabayar", "Finance"
		}, new string[] {
			"ID Pelanggan", "No Telepon", "ID Pelanggan", "ID Pelanggan", "No Virtual Account", "No HP", "No Pelanggan / Kontrak"
		}, 101);

		/// <summary>
		/// new string[1] leaves DestinationText null for BRIMENIX.
		/// </summary>
		public static readonly TypeProduct[] Ticket = CreateType(new string[] {
			"BRIMENIX"
		}, new string[1], 201);

		public static void Populate(Product[] input)
		{
			ClearProvider(Prepaid);
			ClearProvider(Postpaid);
			ClearProvider(Ticket);

			foreach (var item in input)
			{
				// Categories of 100 or lower, including 0 and negatives, go to Prepaid, but only 1
				// to 4 match a type; unmatched products and categories above 300 are dropped.
				if (item.Category <= 100)
				{
					FillType(Prepaid, item);
				}
				else
				if (item.Category <= 200)
				{
					FillType(Postpaid, item);
				}
				else
				if (item.Category <= 300)
				{
					FillType(Ticket, item);
				}
			}
		}

		private static void ClearProvider(TypeProduct[] type)
		{
			foreach (var item in type)
			{
				item.ListProvider.Clear();
			}
		}

		private static void FillType(TypeProduct[] type, Product product)
		{
			for (int i = 0; i < type.Length; i++)
			{
				if (type[i].Category == product.Category)
				{
					GetProvider(type[i], product).ListProduct.Add(product);
					return;
				}
			}
		}

		private static Provider GetProvider(TypeProduct type, Product product)
		{
			string name = product.Provider;
			// A product with no provider is filed under the type's own name, e.g. "BRIMENIX".
			if (string.IsNullOrEmpty(name))
			{
				name = type.Name;
			}

			var list = type.ListProvider;

			for (int i = 0; i < list.Count; i++)
			{
				// Names compare ignoring case, so "abc" and "ABC" share the Provider created for
				// whichever came first.
				if (string.Equals(list[i].Name, name, System.StringComparison.InvariantCultureIgnoreCase))
				{
					return list[i];
				}
			}

			var result = new Provider(name);
			list.Add(result);
			return result;
		}

		public TypeProduct(int category, string name, string destText)
		{
			Category = category;
			Name = name;
			DestinationText = destText;
			ListProvider = new List<Provider>();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
