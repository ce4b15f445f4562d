/*
 * Keeps a list of T mirrored in one file. Derived classes decode and encode each item through the
 * two TransformBlock overloads, and LoadBlocks fills the list from the file. Add, Remove, RemoveAt
 * and the indexer's set each rewrite the whole file while holding the same lock as the list. Reads
 * take that lock too, and GetList hands out a copy that callers can iterate while others change
 * the list.
 */
namespace ChatAPI
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// A list of T kept in one file, one block an item: an int length, then the block's bytes.
    /// Every change rewrites the file before the call returns.
    /// </summary>
    public abstract class DynamicBlockDB<T> where T : class
    {
        private readonly string m_fileName;
        protected List<T> m_blocks = new List<T>();

        protected DynamicBlockDB(string fileName)
        {
            m_fileName = fileName;
        }

        /// <summary>
        /// Decodes count bytes of block, starting at index, into one item; returning null makes
        /// LoadBlocks skip that block.
        /// </summary>
        protected abstract T TransformBlock(byte[] block, int index, int count);

        /// <summary>
        /// Encodes one item into the bytes that Save writes after their length.
        /// </summary>
        protected abstract byte[] TransformBlock(T value);

        /// <summary>
        /// A block that reads back null, or a cut-off tail, is left out.
        /// </summary>
        protected void LoadBlocks()
        {
            // The list is cleared first, so a missing file leaves it empty rather than holding
            // earlier items.
            lock (this)
            {
                m_blocks.Clear();
                if (!File.Exists(m_fileName))
                    return;

                byte[] data = File.ReadAllBytes(m_fileName);
                int position = 0;
                // Each pass needs a whole 4-byte length. Three leftover bytes end the loop. A
                // length of 100 with only 40 bytes left breaks out, and the items read before it
                // are kept.
                while (data.Length - position >= 4)
                {
                    int count = BitConverter.ToInt32(data, position);
                    position += 4;
                    if (count < 0 || count > data.Length - position)
                        break;

                    T item = TransformBlock(data, position, count);
                    if (item != null)
                        m_blocks.Add(item);
                    position += count;
                }
            }
        }

        private void Save()
        {
            // FileMode.Create truncates, so after each change the file holds exactly the current
            // list, in list order.
            using (FileStream s = new FileStream(m_fileName, FileMode.Create))
            {
                foreach (T item in m_blocks)
                {
                    byte[] block = TransformBlock(item);
                    s.Write(BitConverter.GetBytes(block.Length), 0, 4);
                    s.Write(block, 0, block.Length);
                }
            }
        }

        public int Count
        {
            get { lock (this) return m_blocks.Count; }
        }

        public T this[int index]
        {
            get { lock (this) return m_blocks[index]; }
            set
            {
                lock (this)
                {
                    m_blocks[index] = value;
                    Save();
                }
            }
        }

        public void Add(T value)
        {
            lock (this)
            {
                m_blocks.Add(value);
                Save();
            }
        }

        public bool Remove(T value)
        {
            lock (this)
            {
                if (!m_blocks.Remove(value))
                    return false;
                Save();
                return true;
            }
        }

        public void RemoveAt(int index)
        {
            lock (this)
            {
                m_blocks.RemoveAt(index);
                Save();
            }
        }

        public int IndexOf(T value)
        {
            lock (this) return m_blocks.IndexOf(value);
        }

        public bool Contains(T value)
        {
            return IndexOf(value) >= 0;
        }

        public List<T> GetList()
        {
            lock (this) return new List<T>(m_blocks);
        }
    }
}
