using System;
using System.Drawing;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// An owner-drawn combo box; with DisplayPair each item gets its pair text (a product's
    /// price) in a column before its name, as wide as the widest pair given to Measure.
    /// </summary>
    public class uc_ComboBoxPair : ComboBox
    {
        private string[] m_pairs;
        private int m_pairWidth;

        public bool DisplayPair { get; set; }

        /// <summary>
        /// prefixes[i] belongs to Items[i]; call it after the items are filled.
        /// </summary>
        public void Measure(string[] prefixes)
        {
            m_pairs = prefixes;
            m_pairWidth = 0;
            foreach (string prefix in prefixes)
                m_pairWidth = Math.Max(m_pairWidth, TextRenderer.MeasureText(prefix, Font).Width);
            // A gap between the price column and the name.
            m_pairWidth += 12;
            Invalidate();
        }

        /// <summary>
        /// Mono sizes a drop-down of up to MaxDropDownItems by ItemHeight, not by the measured
        /// items, so ItemHeight carries the item height.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            ItemHeight = Font.Height + 6;
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            base.OnMeasureItem(e);
            e.ItemHeight = ItemHeight;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                Rectangle bounds = e.Bounds;
                TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;
                if (DisplayPair && m_pairs != null && e.Index < m_pairs.Length)
                {
                    TextRenderer.DrawText(e.Graphics, m_pairs[e.Index], e.Font, new Rectangle(bounds.X, bounds.Y, m_pairWidth, bounds.Height), e.ForeColor, flags);
                    bounds.X += m_pairWidth;
                    bounds.Width -= m_pairWidth;
                }
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, bounds, e.ForeColor, flags);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
