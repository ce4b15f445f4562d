using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// A panel that paints a white rounded box, InnerPadding inside its edges, over its parent's
    /// background.
    /// </summary>
    public class RoundedPanel : Panel
    {
        int m_cornerRadius = 20;
        Padding m_innerPadding;
        /// <summary>
        /// Built lazily on the next paint, and rebuilt after any change to size, radius or padding.
        /// </summary>
        GraphicsPath m_path;

        public RoundedPanel()
        {
            SetStyle(
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw,
                true);
            BackColor = Color.Transparent;
        }

        public int CornerRadius
        {
            get { return m_cornerRadius; }
            set
            {
                m_cornerRadius = value;
                ResetPath();
            }
        }

        public Padding InnerPadding
        {
            get { return m_innerPadding; }
            set
            {
                m_innerPadding = value;
                ResetPath();
            }
        }

        void ResetPath()
        {
            // Disposing releases the old path's GDI+ handle before it is dropped.
            if (m_path != null)
                m_path.Dispose();
            m_path = null;
            Invalidate();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            // The path is built for the current Size, so a resize makes it stale.
            ResetPath();
            base.OnResize(eventargs);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The base paints the parent's background through the transparent BackColor, and the
            // white box goes on top.
            base.OnPaintBackground(e);

            if (m_path == null)
                m_path = ImageUtil.CreateRoundedBox(Size, m_cornerRadius, m_innerPadding);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.FillPath(Brushes.White, m_path);
        }
    }
}
