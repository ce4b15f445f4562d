/*
 * Overlay bar for a file transfer: a translucent grey rounded box holding a dark track, with a
 * white fill sized to current/max and "current of max" text drawn below it. SetProgress stores the
 * values and resizes the fill, and the rounded background path is rebuilt on every resize.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace welsalor
{
	public class ChatProgress : UserControl
	{
		static SolidBrush m_brush = new SolidBrush(Color.FromArgb(192, Color.Gray));
		int m_current;
		int m_max;
		GraphicsPath m_path;
		private System.Windows.Forms.Panel maxProgress;
		private System.Windows.Forms.Label progress;
		
		public ChatProgress()
		{
			SetStyle(
				ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | 
				ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer,
				true);
			InitializeComponent();
		}

		public void SetProgress(int current, int max) {
			m_current = current;
			m_max = max;
			// E.g. 50 of 200 on the 174 px track gives 43 px. The fill never drops below 1 px, and
			// non-positive values leave the previous width.
			if (current > 0 && max > 0) {
				float p = (float)current / max;
				progress.Width = Math.Max(1, (int)(p * maxProgress.Width));
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (m_current > 0 && m_max > 0) {
				TextRenderer.DrawText(
					e.Graphics,
					m_current.ToString() + " of " + m_max.ToString(),
					Font,
					new Point(8, 25),
					Color.White,
					TextFormatFlags.NoPadding);
			}
		}
		
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.FillPath(m_brush, m_path);
		}
		
		protected override void OnResize(EventArgs eventargs)
		{
			if (m_path != null)
				m_path.Dispose();
			m_path = ImageUtil.CreateRoundedBox(Size, 4, Padding.Empty);
			base.OnResize(eventargs);
		}
		
		private void InitializeComponent() {
			this.maxProgress = new System.Windows.Forms.Panel();
			this.progress = new System.Windows.Forms.Label();
			this.maxProgress.SuspendLayout();
			this.SuspendLayout();
			// 
			// maxProgress
			// 
			this.maxProgress.BackColor = System.Drawing.Color.DimGray;
			this.maxProgress.Controls.Add(this.progress);
			this.maxProgress.Dock = System.Windows.Forms.DockStyle.Top;
			this.maxProgress.Location = new System.Drawing.Point(8, 8);
			this.maxProgress.Name = "maxProgress";
			this.maxProgress.Size = new System.Drawing.Size(174, 14);
			this.maxProgress.TabIndex = 2;
			// 
			// progress
			// 
			this.progress.BackColor = System.Drawing.Color.White;
			this.progress.Location = new System.Drawing.Point(0, 0);
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(1, 14);
			this.progress.TabIndex = 0;
			// 
			// ChatProgress
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.maxProgress);
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "ChatProgress";
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Size = new System.Drawing.Size(190, 44);
			this.maxProgress.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
	}
}
