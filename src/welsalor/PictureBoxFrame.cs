using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// A contact's picture inside a frame; the frame changes when the contact is online.
    /// </summary>
    public class PictureBoxFrame : Control
    {
        /// <summary>
        /// Shared by every instance and never disposed per control.
        /// </summary>
        static readonly Image m_frame = Properties.Resources.picborder;
        static readonly Image m_frameOnline = Properties.Resources.picborder_online;

        Image m_image;
        bool m_online;

        public PictureBoxFrame()
        {
            // All painting happens in OnPaint, double-buffered. ResizeRedraw repaints the whole
            // control because the picture scales with it.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw,
                true);
            BackColor = Color.Transparent;
        }

        public Image Image
        {
            get { return m_image; }
            set
            {
                m_image = value;
                Invalidate();
            }
        }

        public bool Online
        {
            get { return m_online; }
            set
            {
                // Skip the repaint when nothing changed.
                if (m_online == value)
                    return;
                m_online = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // The picture fills the frame's opening, 4 px inside each edge.
            if (m_image != null)
                g.DrawImage(m_image, 4, 4, Width - 8, Height - 8);
            // A 60×60 control draws the picture 52×52 at (4,4); the frame goes on last so it
            // covers the picture's edges.
            g.DrawImage(m_online ? m_frameOnline : m_frame, 0, 0, Width, Height);
        }
    }
}
