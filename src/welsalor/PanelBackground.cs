using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// The chat pane's background: TabChat.ChatWallpaper scaled to cover the panel. The painted
    /// picture is kept so ActiveChat can draw the same pixels behind its bubbles.
    /// </summary>
    public class PanelBackground : Panel
    {
        Bitmap m_cache;
        Image m_cacheWallpaper;

        public PanelBackground()
        {
            SetStyle(
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw,
                true);
        }

        /// <summary>
        /// Redrawn only when the panel's size or the wallpaper changed since the last call.
        /// </summary>
        public Bitmap GetDrawingCache()
        {
            var wallpaper = TabChat.ChatWallpaper;
            int w = Math.Max(Width, 1), h = Math.Max(Height, 1);
            if (m_cache != null && m_cache.Width == w && m_cache.Height == h && m_cacheWallpaper == wallpaper)
                return m_cache;

            if (m_cache != null)
                m_cache.Dispose();
            m_cache = new Bitmap(w, h, PixelFormat.Format32bppPArgb);
            m_cacheWallpaper = wallpaper;
            using (var g = Graphics.FromImage(m_cache))
            {
                g.Clear(BackColor);
                if (wallpaper != null)
                {
                    // Keeps the picture's aspect ratio, centred, with the overflow cut off.
                    float scale = Math.Max((float)w / wallpaper.Width, (float)h / wallpaper.Height);
                    int sw = (int)Math.Ceiling(wallpaper.Width * scale), sh = (int)Math.Ceiling(wallpaper.Height * scale);
                    g.DrawImage(wallpaper, (w - sw) / 2, (h - sh) / 2, sw, sh);
                }
            }
            return m_cache;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.DrawImage(GetDrawingCache(), 0, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_cache != null)
                m_cache.Dispose();
            base.Dispose(disposing);
        }
    }
}
