using System.Drawing;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// A label whose text has a light shadow 1 px below and right of it.
    /// </summary>
    public class ShadowLabel : Label
    {
        static readonly Color m_shadowColor = Color.FromArgb(200, 200, 200);

        protected override void OnPaint(PaintEventArgs e)
        {
            // ContentAlignment's values go by rows of three bits: 0x70 is the middle row, 0x700
            // the bottom row, 0x222 the centre column and 0x444 the right column.
            int align = (int)TextAlign;
            var flags = TextFormatFlags.WordBreak;
            if ((align & 0x70) != 0) flags |= TextFormatFlags.VerticalCenter;
            if ((align & 0x700) != 0) flags |= TextFormatFlags.Bottom;
            if ((align & 0x222) != 0) flags |= TextFormatFlags.HorizontalCenter;
            if ((align & 0x444) != 0) flags |= TextFormatFlags.Right;

            var r = ClientRectangle;
            r.Offset(1, 1);
            TextRenderer.DrawText(e.Graphics, Text, Font, r, m_shadowColor, flags);
            base.OnPaint(e);
        }
    }
}
