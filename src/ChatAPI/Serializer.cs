namespace ChatAPI
{
    using System;
    using System.IO;

    /// <summary>
    /// Writes fields in order: a string or byte[] as an int length and its bytes (UTF-16 for
    /// text, so every char survives), numbers little-endian, a DateTime as its binary long.
    /// </summary>
    public class Serializer
    {
        private readonly MemoryStream m_stream = new MemoryStream();
        private readonly BinaryWriter m_writer;

        public Serializer()
        {
            m_writer = new BinaryWriter(m_stream);
        }

        public void Add(string value)
        {
            Add(StringEncoder.UTF16.GetBytes(Util.GuardValue(value)));
        }

        public void Add(byte value)
        {
            m_writer.Write(value);
        }

        public void Add(int value)
        {
            m_writer.Write(value);
        }

        public void Add(long value)
        {
            m_writer.Write(value);
        }

        public void Add(DateTime value)
        {
            m_writer.Write(value.ToBinary());
        }

        public void Add(byte[] value)
        {
            value = Util.GuardValue(value);
            m_writer.Write(value.Length);
            m_writer.Write(value);
        }

        public byte[] ToArray()
        {
            return m_stream.ToArray();
        }

        public void SaveTo(Stream stream)
        {
            m_stream.WriteTo(stream);
        }
    }

    /// <summary>
    /// A Serializer whose first byte is the packet's TypeHeader.
    /// </summary>
    public class NSerializer : Serializer
    {
        public readonly TypeHeader Header;

        public NSerializer(TypeHeader header)
        {
            Header = header;
            Add((byte)header);
        }

        /// <summary>
        /// One byte[] field that only the same key reads back, see Deserializer.ExtractSecure.
        /// </summary>
        public void SecureAdd(byte[] value, byte[] key)
        {
            byte[] result = new byte[value.Length + 4];
            Add(Crypto.Encrypt(key, value, 0, value.Length, result, 0) ? result : Util.EmptyBytes);
        }

        public void SecureAdd(Serializer value, byte[] key)
        {
            SecureAdd(value.ToArray(), key);
        }
    }

    public class Deserializer
    {
        private readonly byte[] m_data;
        private int m_position;
        private readonly int m_end;

        public Deserializer(byte[] data) : this(data, 0, data.Length) { }

        public Deserializer(byte[] data, int index, int count)
        {
            m_data = data;
            m_position = index;
            m_end = index + count;
        }

        /// <summary>
        /// Moves past count bytes and gives their start, or -1 when fewer remain.
        /// </summary>
        private int Take(int count)
        {
            if (count < 0 || m_end - m_position < count)
                return -1;
            int start = m_position;
            m_position += count;
            return start;
        }

        public bool Extract(ref byte value)
        {
            int i = Take(1);
            if (i < 0) return false;
            value = m_data[i];
            return true;
        }

        public bool Extract(ref int value)
        {
            int i = Take(4);
            if (i < 0) return false;
            value = BitConverter.ToInt32(m_data, i);
            return true;
        }

        public bool Extract(ref long value)
        {
            int i = Take(8);
            if (i < 0) return false;
            value = BitConverter.ToInt64(m_data, i);
            return true;
        }

        public bool Extract(ref DateTime value)
        {
            long binary = 0;
            if (!Extract(ref binary)) return false;
            value = DateTime.FromBinary(binary);
            return true;
        }

        public bool Extract(ref byte[] value)
        {
            int start = m_position, length = 0;
            int i;
            if (!Extract(ref length) || (i = Take(length)) < 0)
            {
                m_position = start;
                return false;
            }
            value = new byte[length];
            Array.Copy(m_data, i, value, 0, length);
            return true;
        }

        public bool Extract(ref string value)
        {
            byte[] bytes = null;
            if (!Extract(ref bytes)) return false;
            value = StringEncoder.UTF16.GetString(bytes);
            return true;
        }

        /// <summary>
        /// Reads a field written by NSerializer.SecureAdd; false when it is missing or the key is
        /// not the one it was made with.
        /// </summary>
        public bool ExtractSecure(ref byte[] value, byte[] key)
        {
            byte[] block = null;
            if (!Extract(ref block) || block.Length <= 4) return false;
            byte[] result = new byte[block.Length - 4];
            if (!Crypto.Decrypt(key, block, 0, block.Length, result, 0)) return false;
            value = result;
            return true;
        }
    }
}
