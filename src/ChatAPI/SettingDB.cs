/*
 * Keeps named string settings as blocks of a DynamicBlockDB, each block a serialized key and value
 * pair, loaded from the file when the object is built. Read scans the blocks for the first
 * matching key. Write replaces that block or appends a new one. FontSize and Themes store their
 * values as text through these two.
 */
namespace ChatAPI
{
    using System.Drawing;

    /// <summary>
    /// The program's settings, one key and value a block.
    /// </summary>
    public class SettingDB : DynamicBlockDB<string[]>
    {
        public SettingDB(string fileName) : base(fileName) { LoadBlocks(); }

        /// <summary>
        /// The key is written before the value, and the reading overload below extracts them in the
        /// same order.
        /// </summary>
        protected override byte[] TransformBlock(string[] value)
        {
            Serializer buf = new Serializer();
            buf.Add(value[0]);
            buf.Add(value[1]);
            return buf.ToArray();
        }

        protected override string[] TransformBlock(byte[] block, int index, int count)
        {
            Deserializer buf = new Deserializer(block, index, count);
            string key = null, value = null;
            // A block where either string cannot be extracted yields null instead of a pair.
            if (!buf.Extract(ref key) || !buf.Extract(ref value)) return null;
            return new[] { key, value };
        }

        /// <summary>
        /// Null when the key was never written.
        /// </summary>
        public string Read(string key)
        {
            foreach (string[] item in GetList())
                if (item[0] == key)
                    return item[1];
            return null;
        }

        public void Write(string key, string value)
        {
            lock (this)
            {
                // Replacing the first matching block in place, under the lock, keeps one block per
                // key as long as every write goes through here.
                for (int i = 0; i < Count; i++)
                {
                    if (this[i][0] == key)
                    {
                        this[i] = new[] { key, value };
                        return;
                    }
                }
                Add(new[] { key, value });
            }
        }

        /// <summary>
        /// An index into ChatNode's fonts, 0..3; 1 when unset.
        /// </summary>
        public int FontSize
        {
            get
            {
                int result;
                // Text that does not parse, or lies outside 0..3 such as "7", falls back to 1.
                return int.TryParse(Read("FontSize"), out result) && result >= 0 && result <= 3 ? result : 1;
            }
            set { Write("FontSize", value.ToString()); }
        }

        public Color Themes
        {
            get
            {
                int argb;
                // The colour is stored as its ARGB integer in decimal text; without one, the
                // default is opaque RGB 0,120,215.
                return int.TryParse(Read("Themes"), out argb) ? Color.FromArgb(argb) : Color.FromArgb(0, 120, 215);
            }
            set { Write("Themes", value.ToArgb().ToString()); }
        }
    }
}
