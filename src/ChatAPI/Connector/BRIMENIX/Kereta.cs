/*
 * Parses a train schedule string split by control characters: 6 between trains, 7 between a
 * train's fields, 8 between its classes, and tab between class fields. TryDeserialize returns null
 * when any part has too few fields. Penumpang flattens passengers into a string array, four slots
 * each.
 */
namespace ChatAPI.Connector.BRIMENIX
{
	public class Kereta
	{
		public string NoKA;
		public string NamaKA;
		public string JamBerangkat;
		public string JamDatang;
		public Kelas[] Kelas;

		internal Kereta(string data)
		{
			var item = data.Split((char)7);
			NoKA = item[0];
			NamaKA = item[1];
			JamBerangkat = item[2];
			JamDatang = item[3];
			var arrayKelas = item[4].Split((char)8);
			Kelas = new Kelas[arrayKelas.Length];
			for (int i = 0; i < arrayKelas.Length; i++)
			{
				Kelas[i] = new Kelas(arrayKelas[i]);
			}
		}

		public static Kereta[] TryDeserialize(string data)
		{
			try
			{
				var arrayKA = data.Split((char)6);
				var kereta = new Kereta[arrayKA.Length];
				for (int i = 0; i < arrayKA.Length; i++)
				{
					kereta[i] = new Kereta(arrayKA[i]);
				}

				return kereta;
			}
			catch { }
			return null;
		}
	}

	public class Kelas
	{
		public string Tipe;
		public string Ketersediaan;
		public string SubTipe;
		public string HargaDewasa;
		public string HargaBayi;

		internal Kelas(string data)
		{
			var parse = data.Split('\t');
			Tipe = parse[0];
			Ketersediaan = parse[1];
			SubTipe = parse[2];
			HargaDewasa = parse[3];
			HargaBayi = parse[4];
		}
	}

	public class Penumpang
	{
		public string Nama;
		public string TglLahir;
		public string HP;
		public string NoKTP;

		public void CopyTo(string[] array, int index)
		{
			array[index] = Nama;
			array[index + 1] = TglLahir;
			array[index + 2] = HP;
			array[index + 3] = NoKTP;
		}

		/// <summary>
		/// Writes passengers back to back and returns the next free slot: index 2 with 3 passengers
		/// fills slots 2 to 13 and returns 14.
		/// </summary>
		public static int CopyTo(string[] array, int index, Penumpang[] penumpang)
		{
			for (int i = 0; i < penumpang.Length; i++)
			{
				penumpang[i].CopyTo(array, index);
				index += 4;
			}

			return index;
		}
	}
}
