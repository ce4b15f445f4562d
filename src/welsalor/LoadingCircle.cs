/*
 * Draws a spinner as two concentric arcs whose angles come from LoopSpeed, double-buffered and
 * able to sit on a transparent back colour. Each repaint draws from the current value of
 * LoopSpeed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace welsalor
{
    class LoadingCircle : Control
    {
        private static readonly Pen m_pen = new Pen(Color.FromArgb(40, 100, 250), 7);
        private static readonly Pen m_pen2 = new Pen(Color.FromArgb(80, 130, 240), 4);

        public int LoopSpeed;

        public LoadingCircle()
        {
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true
           );
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int size = Math.Min(Width, Height);
            // The inner arc is inset by 20 pixels on each side, so at a size of 40 or less it
            // would have no positive width. Below 40 nothing is drawn.
            if (size < 40)
                return;

            // Example: LoopSpeed 400 gives loop 50. The outer arc starts at 50° and sweeps 50°,
            // and the inner arc starts at -12° (integer -50/4) and sweeps 100°.
            int loop = LoopSpeed % 350;

            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.DrawArc(m_pen, 7, 7, size - 14, size - 14, loop, loop);
            g.DrawArc(m_pen2, 20, 20, size - 40, size - 40, -loop / 4, -loop + 150);
        }
    }
}
