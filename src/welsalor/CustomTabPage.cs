using System;
using System.Drawing;
using System.Windows.Forms;

namespace welsalor
{
	/// <summary>
	/// A header of CustomTabControl: paints its icon and text, in the theme colour when selected,
	/// and shows its content while selected.
	/// </summary>
	public class CustomTabPage : Control
	{
		public readonly Control Content;
		Image m_icon;
		bool m_selected;
		
		public CustomTabPage(Control content, Image icon, string text)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			Content = content;
			Content.Visible = false;
			m_icon = icon;
			Text = text;
			Cursor = Cursors.Hand;
		}
		
		public bool Selected {
			get { return m_selected; }
			set {
				m_selected = value;
				Content.Visible = value;
				Invalidate();
				if (value)
					Content.BringToFront();
			}
		}
		
		/// <summary>
		/// Icon above the text when the header is tall enough for both, else side by side; centred
		/// either way, the icon scaled down to fit.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			using (var back = new SolidBrush(m_selected ? ChatAPI.DataStorage.Setting.Themes : Color.Gainsboro))
				g.FillRectangle(back, ClientRectangle);
			
			Size textSize = TextRenderer.MeasureText(g, Text, Font);
			Color textColor = m_selected ? Color.White : Color.Black;
			if (m_icon == null) {
				TextRenderer.DrawText(g, Text, Font, ClientRectangle, textColor);
				return;
			}
			
			bool stacked = Height >= textSize.Height + 28;
			int iconHeight = Math.Min(m_icon.Height, stacked ? Height - textSize.Height - 12 : Height - 8);
			int iconWidth = iconHeight * m_icon.Width / m_icon.Height;
			if (stacked) {
				int y = (Height - iconHeight - 4 - textSize.Height) / 2;
				g.DrawImage(m_icon, (Width - iconWidth) / 2, y, iconWidth, iconHeight);
				TextRenderer.DrawText(g, Text, Font, new Point((Width - textSize.Width) / 2, y + iconHeight + 4), textColor);
			} else {
				int x = (Width - iconWidth - 6 - textSize.Width) / 2;
				g.DrawImage(m_icon, x, (Height - iconHeight) / 2, iconWidth, iconHeight);
				TextRenderer.DrawText(g, Text, Font, new Point(x + iconWidth + 6, (Height - textSize.Height) / 2), textColor);
			}
		}
	}
}
