/*
 * Converts between bytes and strings or char arrays at a fixed width per char: UTF16 copies each
 * char as two bytes in platform byte order, and UTF8 as one byte. Public methods check the range,
 * turn a byte count into chars, return an empty result for zero, allocate the output, then call
 * the internal Copy overloads. Those pin both buffers and hand pointers to the abstract
 * per-encoder loops.
 */
using System;

namespace ChatAPI
{
	public abstract class StringEncoder
	{
		#region Static

		#region Instance

		private class UTF16Encoder : StringEncoder
		{
			public override int BytesPerChar()
			{
				return 2;
			}

			protected unsafe override void Copy(byte* source, char* destination, int charsCount)
			{
				// The do-while copies before it tests, so charsCount must be at least 1; the
				// public methods return early on a char count of 0.
				do
				{
					*destination = (char)*(ushort*)source;
					source += 2;
					destination++;
				} while (--charsCount != 0);
			}

			protected unsafe override void Copy(char* source, byte* destination, int charsCount)
			{
				do
				{
					*(char*)destination = *source;
					source++;
					destination += 2;
				} while (--charsCount != 0);
			}
		}

		/// <summary>
		/// One byte per char: encoding keeps only the low 8 bits, so chars above 255 lose their
		/// high bits, and decoding widens each byte to a char.
		/// </summary>
		private class UTF8Encoder : StringEncoder
		{
			public override int BytesPerChar()
			{
				return 1;
			}

			protected unsafe override void Copy(byte* source, char* destination, int charsCount)
			{
				do
				{
					*destination = (char)*source;
					source++;
					destination++;
				} while (--charsCount != 0);
			}

			protected unsafe override void Copy(char* source, byte* destination, int charsCount)
			{
				do
				{
					*destination = (byte)*source;
					source++;
					destination++;
				} while (--charsCount != 0);
			}
		}

		#endregion

		public static readonly StringEncoder UTF8 = new UTF8Encoder();

		public static readonly StringEncoder UTF16 = new UTF16Encoder();

		#endregion

		public string GetString(byte[] value)
		{
			return this.GetString(value, 0, value.Length);
		}

		public string GetString(byte[] value, int startIndex, int length)
		{
			// OR-ing the two ints gives a negative result when either is negative, since the sign
			// bit survives.
			if (value == null || (startIndex | length) < 0 || startIndex + length > value.Length)
				throw new ArgumentException();

			// The byte count becomes a char count, dropping a trailing odd byte: 5 bytes under
			// UTF16 give 2 chars.
			length /= this.BytesPerChar();

			if (length == 0)
				return string.Empty;

			// The new string is filled in place through a pinned pointer in the Copy overload
			// below.
			string result = Util.FastAllocateString(length);
			this.Copy(value, startIndex, result, 0, length);
			return result;
		}

		public byte[] GetBytes(string value)
		{
			return this.GetBytes(value, 0, value.Length);
		}

		public byte[] GetBytes(string value, int startIndex, int length)
		{
			if (value == null || (startIndex | length) < 0 || startIndex + length > value.Length)
				throw new ArgumentException();

			if (length == 0)
				return Util.EmptyBytes;

			// Here length counts chars, not bytes, so the output is length times BytesPerChar
			// bytes.
			byte[] result = new byte[length * this.BytesPerChar()];
			this.Copy(value, startIndex, result, 0, length);
			return result;
		}

		public byte[] GetBytes(char[] value)
		{
			return this.GetBytes(value, 0, value.Length);
		}

		public byte[] GetBytes(char[] value, int startIndex, int length)
		{
			if (value == null || (startIndex | length) < 0 || startIndex + length > value.Length)
				throw new ArgumentException();

			if (length == 0)
				return Util.EmptyBytes;

			byte[] result = new byte[length * this.BytesPerChar()];
			this.Copy(value, startIndex, result, 0, length);
			return result;
		}

		public char[] GetChars(byte[] value)
		{
			return this.GetChars(value, 0, value.Length);
		}

		public char[] GetChars(byte[] value, int startIndex, int length)
		{
			if (value == null || (startIndex | length) < 0 || startIndex + length > value.Length)
				throw new ArgumentException();

			length /= this.BytesPerChar();

			if (length == 0)
				return Util.EmptyChars;

			char[] result = new char[length];
			this.Copy(value, startIndex, result, 0, length);
			return result;
		}

		internal unsafe void Copy(string source, int sourceIndex, byte[] destination, int destinationIndex, int charsCount)
		{
			// Taking &destination[destinationIndex] indexes the array, so an empty or too-short
			// destination throws before any copy.
			fixed (char* p = source)
			fixed (byte* p2 = &destination[destinationIndex])
			{
				this.Copy(p + sourceIndex, p2, charsCount);
			}
		}

		/// <summary>
		/// Here sourceIndex counts bytes, while destinationIndex counts chars.
		/// </summary>
		internal unsafe void Copy(byte[] source, int sourceIndex, string destination, int destinationIndex, int charsCount)
		{
			fixed (byte* p = &source[sourceIndex])
			fixed (char* p2 = destination)
			{
				this.Copy(p, p2 + destinationIndex, charsCount);
			}
		}

		internal unsafe void Copy(char[] source, int sourceIndex, byte[] destination, int destinationIndex, int charsCount)
		{
			fixed (char* p = &source[sourceIndex])
			fixed (byte* p2 = &destination[destinationIndex])
			{
				this.Copy(p, p2, charsCount);
			}
		}

		internal unsafe void Copy(byte[] source, int sourceIndex, char[] destination, int destinationIndex, int charsCount)
		{
			fixed (byte* p = &source[sourceIndex])
			fixed (char* p2 = &destination[destinationIndex])
			{
				this.Copy(p, p2, charsCount);
			}
		}

		/// <summary>
		/// Each encoder states its width here; the public methods use it to size outputs and to
		/// convert byte counts.
		/// </summary>
		public abstract int BytesPerChar();

		protected abstract unsafe void Copy(byte* source, char* destination, int charsCount);

		protected abstract unsafe void Copy(char* source, byte* destination, int charsCount);
	}
}
