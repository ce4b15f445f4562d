/*
 * Builds an agent from a string array: seven fixed fields, an optional message, then downline info
 * and balance pairs. Failed parses leave 0 or false.
 */
namespace ChatAPI.Connector
{
	public class Agen
	{
		public string Kode;
		public string Nama;
		public string Alamat;
		public string ID;
		public int Saldo;
		public string Stok;
		public bool Aktif;
		public string AdditionalMessage;
		public string[] DownlineInfo;
		public string[] DownlineSaldo;

		public Agen(string[] data)
		{
			Kode = data[0];
			Nama = data[1];
			Alamat = data[2];
			ID = data[3];
			int.TryParse(data[4], out Saldo);
			Stok = data[5];
			bool.TryParse(data[6], out Aktif);
			if (data.Length >= 8)
			{
				AdditionalMessage = data[7];
			}

			// Counts whole pairs after index 7: (7-8)/2 truncates to 0, and 12 items give 2 pairs.
			int length = (data.Length - 8) / 2;
			DownlineInfo = new string[length];
			DownlineSaldo = new string[length];

			for (int i = 0; i < length; i++)
			{
				DownlineInfo[i] = data[i * 2 + 8];
				DownlineSaldo[i] = "S=" + data[i * 2 + 9];
			}
		}
	}
}
