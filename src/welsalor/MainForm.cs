using System;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// The main window: on the left a tab control with the chat list (TabChat's left panel) and
    /// the feed, on the right TabChat's conversation pane. Closing it ends the program.
    /// </summary>
    public class MainForm : Form
    {
        public static MainForm Instance;

        private System.ComponentModel.IContainer components = null;
        private CustomTabControl tabMain;
        private TabChat tabChat;
        private TabFeed tabFeed;
        private CustomTabPage m_pageChat;
        private CustomTabPage m_pageFeed;

        public MainForm()
        {
            Instance = this;
            InitializeComponent();
            Icon = ImageUtil.DefaultIcon;

            // The chat list leaves TabChat for the first tab; the conversation pane stays in
            // TabChat and fills the rest of the window.
            m_pageChat = new CustomTabPage(tabChat.pnlLeft, Properties.Resources.ic_chat, "Chat");
            m_pageFeed = new CustomTabPage(tabFeed, Properties.Resources.ic_feed, "Feed");
            tabMain.Controls.AddRange(new Control[] { m_pageChat, m_pageFeed });
            tabMain.RefreshHeader();
        }

        internal void SelectTabChat()
        {
            tabMain.SelectTab(m_pageChat);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabMain = new welsalor.CustomTabControl();
            this.tabChat = new welsalor.TabChat();
            this.tabFeed = new welsalor.TabFeed();
            this.SuspendLayout();
            // 
            // tabMain
            // 
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Left;
            this.tabMain.HeaderFont = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabMain.Location = new System.Drawing.Point(0, 0);
            this.tabMain.Name = "tabMain";
            this.tabMain.Size = new System.Drawing.Size(390, 500);
            this.tabMain.TabIndex = 0;
            // 
            // tabChat
            // 
            this.tabChat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabChat.Location = new System.Drawing.Point(390, 0);
            this.tabChat.Name = "tabChat";
            this.tabChat.Size = new System.Drawing.Size(460, 500);
            this.tabChat.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(850, 500);
            this.Controls.Add(this.tabChat);
            this.Controls.Add(this.tabMain);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "welsalor";
            this.ResumeLayout(false);
        }
    }
}
