/*
 * Tab control in which each CustomTabPage added as a child becomes a header across the top, while
 * its Content panel is moved into pnlContent below. Headers share the width equally and are laid
 * out again on resize or when HeaderHeight changes. The first page added is selected; clicking a
 * header selects that page, deselects a different previous one and raises OnSelected.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

// simple tab control
namespace welsalor
{
	public class CustomTabControl : UserControl, ITheme
	{
		public Action<CustomTabPage> OnSelected;
		List<CustomTabPage> m_tabs;
		CustomTabPage m_oldTabPage;
		
		Font m_headerFont = null;
		int m_headerHeight;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel pnlContent;
		
		public CustomTabControl()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			m_tabs = new List<CustomTabPage>();
			m_headerHeight = 32;
			InitializeComponent();
		}
		
		public int HeaderHeight {
			get { return m_headerHeight; }
			set {
				m_headerHeight = value;
				RefreshHeader();
			}
		}
		
		public Font HeaderFont {
			get {
				// Falls back to the control's Font until set; setting it also restyles every
				// existing tab.
				return m_headerFont ?? Font;
			}
			set {
				m_headerFont = value;
				foreach (var tab in m_tabs)
					tab.Font = value;
			}
		}
		
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			RefreshHeader();
		}
		
		public void RefreshHeader() {
			// The content panel is docked to the bottom and takes the height under the headers,
			// less 2 px.
			pnlContent.Height = Height - m_headerHeight - 2;
			if (m_tabs.Count > 0) {
				// E.g. width 681 with three tabs gives 227 px per slot and headers 226 wide with a
				// 1 px gap; any remainder from the division stays empty at the right.
				int width = Width / m_tabs.Count;
				int x = 0;
				foreach (var tab in m_tabs) {
					tab.SetBounds(x, 0, width - 1, m_headerHeight);
					x += width;
				}
			}
		}
		
		public void NotifyThemeChanges() {
			foreach (var tab in m_tabs)
				tab.Invalidate();
		}
		
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			var tab = e.Control as CustomTabPage;
			if (tab != null) {
				tab.Font = HeaderFont;
				// The page's content moves into pnlContent and fills it, while the page itself
				// stays in the header row.
				tab.Content.Dock = DockStyle.Fill;
				pnlContent.Controls.Add(tab.Content);
				m_tabs.Add(tab);
				tab.Click += tab_Click;
				
				if (m_oldTabPage == null) {
					m_oldTabPage = tab;
					tab.Selected = true;
				}
			}
		}
		
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			var tab = e.Control as CustomTabPage;
			if (tab != null) {
				pnlContent.Controls.Remove(tab.Content);
				
				m_tabs.Remove(tab);
				tab.Click -= tab_Click;
				// The next tab added is selected, as the first one was.
				if (m_oldTabPage == tab)
					m_oldTabPage = null;
			}
		}
		
		void tab_Click(object sender, EventArgs e)
		{
			SelectTab((CustomTabPage) sender);
		}
		
		public void SelectTab(CustomTabPage tab) {
			// m_oldTabPage changes only when a different tab is picked. Reselecting the current
			// tab sets Selected and calls OnSelected again.
			if (m_oldTabPage != null && m_oldTabPage != tab) {
				m_oldTabPage.Selected = false;
				m_oldTabPage = tab;
			}
			
			tab.Selected = true;
			if (OnSelected != null)
				OnSelected(tab);
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		
		private void InitializeComponent() {
			this.pnlContent = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pnlContent
			// 
			this.pnlContent.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlContent.Location = new System.Drawing.Point(0, 34);
			this.pnlContent.Name = "pnlContent";
			this.pnlContent.Size = new System.Drawing.Size(681, 340);
			this.pnlContent.TabIndex = 1;
			// 
			// CustomTabControl
			// 
			this.Controls.Add(this.pnlContent);
			this.Name = "CustomTabControl";
			this.Size = new System.Drawing.Size(681, 374);
			this.ResumeLayout(false);
		}
	}
}
