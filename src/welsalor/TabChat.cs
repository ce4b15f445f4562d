/*
 * A Windows Forms control for the chat tab. The left pane holds the owner header, a search row and
 * a contact list, ordered as recent chats first and then contacts with no recent chat. The right
 * pane shows the selected conversation, with a header, a compose box and a bar for a pending
 * attachment. Clicks on list items go through ShowConversation, which finds or creates a cached
 * ActiveChat and assigns it to ActiveTabChat; that setter swaps the chat into panelChat and
 * restores its draft and attachment. Callbacks registered with ChatAPI.DataStorage in OnLoad are
 * moved onto the UI thread with Invoke, and they rebuild the list, update online state and play or
 * flash notifications.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace welsalor
{
    /// <summary>
    /// The designer fields and layout sit in the Designer region, and the behaviour follows the
    /// constructor.
    /// </summary>
    public class TabChat : UserControl
    {
        /// <summary>
        /// Set by the constructor before InitializeComponent runs, so it always refers to the most
        /// recently constructed tab.
        /// </summary>
        public static TabChat Instance;
        /// <summary>
        /// Shared by every conversation; OnLoad fills it from the "ChatWallpaper" setting path, or
        /// from the bundled default when that path is empty or the file fails to load.
        /// </summary>
        public static Image ChatWallpaper;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// One ActiveChat per contact opened in this session, matched by contact ID in FindChat;
        /// switching contacts keeps the entry, so drafts and pending attachments survive until
        /// RemoveActiveChat drops it.
        /// </summary>
        System.Collections.Generic.List<ActiveChat> m_listChat;
        /// <summary>
        /// The ActiveChat currently docked in panelChat; null before the first conversation opens
        /// and after RemoveActiveChat detaches it.
        /// </summary>
        ActiveChat m_activeChat;
        /// <summary>
        /// The list item last marked Active, kept so that ShowConversation can clear its highlight
        /// when another contact is chosen.
        /// </summary>
        ItemContact m_lastActiveItem;

        
        #region Designer
        private Panel PnlStatus;
        private ShadowLabel lbOwnerStatus;
        private ShadowLabel lbOwnerName;
        private PanelBackground panelChat;
        private ContextMenuStrip MenuContact;
        private ToolStripMenuItem mnViewProfile;
        private ToolStripMenuItem mnClearChat;
        private PictureBox pAttach;
        private RoundedPanel pnlAttachment;
        private Label lblAttachment;
        private LinkLabel pClose;
        private TextBox tbMessage;
        private RoundedPanel pChatInner;
        private Panel pnlRight;
        private Label label1;
        private TextBoxPlaceHolder tbSearchChat;
        private RoundedPanel rPanel;
        private Panel panel1;
        private PictureBox pbSearch;
        private ContextMenuStrip MenuOwner;
        private ToolStripMenuItem mnViewOwner;
        private ToolStripMenuItem mnAddContact;
        private ToolStripMenuItem mnBroadcast;
        private ToolStripMenuItem mnSetting;
        private ToolStripMenuItem mnExit;
        private ToolStripMenuItem mnBlockContact;
        private ToolStripMenuItem mnRemoveContact;
        private PictureBox pbClearSearch;

        /// <summary>
        /// Builds both panes and wires every handler; the attachment bar and compose row are docked
        /// Bottom inside panelChat, the message box is multiline with MaxLength 2048, and the
        /// attachment bar and clear-search icon start hidden.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.MenuContact = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnChatManual = new System.Windows.Forms.ToolStripMenuItem();
            this.mnViewProfile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnClearChat = new System.Windows.Forms.ToolStripMenuItem();
            this.mnBlockContact = new System.Windows.Forms.ToolStripMenuItem();
            this.mnRemoveContact = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlRight = new System.Windows.Forms.Panel();
            this.panelChat = new welsalor.PanelBackground();
            this.pnlAttachment = new welsalor.RoundedPanel();
            this.pClose = new System.Windows.Forms.LinkLabel();
            this.lblAttachment = new System.Windows.Forms.Label();
            this.pChatInner = new welsalor.RoundedPanel();
            this.pbSend = new System.Windows.Forms.PictureBox();
            this.pAttach = new System.Windows.Forms.PictureBox();
            this.tbMessage = new System.Windows.Forms.TextBox();
            this.pActiveChatHeader = new System.Windows.Forms.Panel();
            this.lbHeaderSeparator = new System.Windows.Forms.Label();
            this.lbHeaderSeparator2 = new System.Windows.Forms.Label();
            this.ActiveChatContactStatus = new welsalor.ShadowLabel();
            this.ActiveChatContactDP = new welsalor.PictureBoxFrame();
            this.ActiveChatContactName = new welsalor.ShadowLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rPanel = new welsalor.RoundedPanel();
            this.pbClearSearch = new System.Windows.Forms.PictureBox();
            this.pbSearch = new System.Windows.Forms.PictureBox();
            this.tbSearchChat = new welsalor.TextBoxPlaceHolder();
            this.MenuOwner = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnViewOwner = new System.Windows.Forms.ToolStripMenuItem();
            this.mnAddContact = new System.Windows.Forms.ToolStripMenuItem();
            this.mnBroadcast = new System.Windows.Forms.ToolStripMenuItem();
            this.mnSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.mnExit = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.ListItemChat = new welsalor.ContactList();
            this.PnlStatus = new System.Windows.Forms.Panel();
            this.lbOwnerStatus = new welsalor.ShadowLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.lbOwnerName = new welsalor.ShadowLabel();
            this.pBoxOwner = new welsalor.PictureBoxFrame();
            this.MenuAttach = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnAttachPicture = new System.Windows.Forms.ToolStripMenuItem();
            this.mnAttachFile = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuContact.SuspendLayout();
            this.pnlRight.SuspendLayout();
            this.panelChat.SuspendLayout();
            this.pnlAttachment.SuspendLayout();
            this.pChatInner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pAttach)).BeginInit();
            this.pActiveChatHeader.SuspendLayout();
            this.panel1.SuspendLayout();
            this.rPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbClearSearch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearch)).BeginInit();
            this.MenuOwner.SuspendLayout();
            this.pnlLeft.SuspendLayout();
            this.PnlStatus.SuspendLayout();
            this.MenuAttach.SuspendLayout();
            this.SuspendLayout();
            // 
            // MenuContact
            // 
            this.MenuContact.Font = new System.Drawing.Font("Segoe UI Symbol", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MenuContact.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.MenuContact.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnChatManual,
            this.mnViewProfile,
            this.mnClearChat,
            this.mnBlockContact,
            this.mnRemoveContact});
            this.MenuContact.Name = "MenuContact";
            this.MenuContact.Size = new System.Drawing.Size(171, 146);
            this.MenuContact.Opening += new System.ComponentModel.CancelEventHandler(this.MenuContact_Opening);
            // 
            // mnChatManual
            // 
            this.mnChatManual.Name = "mnChatManual";
            this.mnChatManual.Size = new System.Drawing.Size(170, 24);
            this.mnChatManual.Text = "Chat Manual";
            this.mnChatManual.Click += new System.EventHandler(this.mnChatManual_Click);
            // 
            // mnViewProfile
            // 
            this.mnViewProfile.Name = "mnViewProfile";
            this.mnViewProfile.Size = new System.Drawing.Size(170, 24);
            this.mnViewProfile.Text = "Lihat Profil";
            this.mnViewProfile.Click += new System.EventHandler(this.mnViewProfile_Click);
            // 
            // mnClearChat
            // 
            this.mnClearChat.Name = "mnClearChat";
            this.mnClearChat.Size = new System.Drawing.Size(170, 24);
            this.mnClearChat.Text = "Hapus Semua";
            this.mnClearChat.Click += new System.EventHandler(this.mnClearChat_Click);
            // 
            // mnBlockContact
            // 
            this.mnBlockContact.Name = "mnBlockContact";
            this.mnBlockContact.Size = new System.Drawing.Size(170, 24);
            this.mnBlockContact.Click += new System.EventHandler(this.mnBlockContact_Click);
            // 
            // mnRemoveContact
            // 
            this.mnRemoveContact.Name = "mnRemoveContact";
            this.mnRemoveContact.Size = new System.Drawing.Size(170, 24);
            this.mnRemoveContact.Text = "Hapus Kontak";
            this.mnRemoveContact.Click += new System.EventHandler(this.mnRemoveContact_Click);
            // 
            // pnlRight
            // 
            this.pnlRight.Controls.Add(this.panelChat);
            this.pnlRight.Controls.Add(this.pActiveChatHeader);
            this.pnlRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRight.Location = new System.Drawing.Point(390, 0);
            this.pnlRight.Margin = new System.Windows.Forms.Padding(2);
            this.pnlRight.Name = "pnlRight";
            this.pnlRight.Size = new System.Drawing.Size(460, 461);
            this.pnlRight.TabIndex = 13;
            // 
            // panelChat
            // 
            this.panelChat.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panelChat.Controls.Add(this.pnlAttachment);
            this.panelChat.Controls.Add(this.pChatInner);
            this.panelChat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelChat.Location = new System.Drawing.Point(0, 63);
            this.panelChat.Margin = new System.Windows.Forms.Padding(2);
            this.panelChat.Name = "panelChat";
            this.panelChat.Size = new System.Drawing.Size(460, 398);
            this.panelChat.TabIndex = 0;
            // 
            // pnlAttachment
            // 
            this.pnlAttachment.BackColor = System.Drawing.Color.Transparent;
            this.pnlAttachment.Controls.Add(this.pClose);
            this.pnlAttachment.Controls.Add(this.lblAttachment);
            this.pnlAttachment.CornerRadius = 20;
            this.pnlAttachment.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlAttachment.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlAttachment.InnerPadding = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.pnlAttachment.Location = new System.Drawing.Point(0, 330);
            this.pnlAttachment.Name = "pnlAttachment";
            this.pnlAttachment.Padding = new System.Windows.Forms.Padding(5);
            this.pnlAttachment.Size = new System.Drawing.Size(460, 26);
            this.pnlAttachment.TabIndex = 11;
            this.pnlAttachment.Visible = false;
            // 
            // pClose
            // 
            this.pClose.AutoSize = true;
            this.pClose.Dock = System.Windows.Forms.DockStyle.Left;
            this.pClose.LinkColor = System.Drawing.Color.Red;
            this.pClose.Location = new System.Drawing.Point(99, 5);
            this.pClose.Name = "pClose";
            this.pClose.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.pClose.Size = new System.Drawing.Size(51, 15);
            this.pClose.TabIndex = 7;
            this.pClose.TabStop = true;
            this.pClose.Text = "Hapus";
            this.pClose.VisitedLinkColor = System.Drawing.Color.Red;
            this.pClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.pClose_LinkClicked);
            // 
            // lblAttachment
            // 
            this.lblAttachment.AutoSize = true;
            this.lblAttachment.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblAttachment.ForeColor = System.Drawing.Color.DarkGoldenrod;
            this.lblAttachment.Location = new System.Drawing.Point(5, 5);
            this.lblAttachment.Name = "lblAttachment";
            this.lblAttachment.Padding = new System.Windows.Forms.Padding(12, 0, 0, 0);
            this.lblAttachment.Size = new System.Drawing.Size(94, 15);
            this.lblAttachment.TabIndex = 6;
            this.lblAttachment.Text = "<attachment>";
            // 
            // pChatInner
            // 
            this.pChatInner.BackColor = System.Drawing.Color.Transparent;
            this.pChatInner.Controls.Add(this.pbSend);
            this.pChatInner.Controls.Add(this.pAttach);
            this.pChatInner.Controls.Add(this.tbMessage);
            this.pChatInner.CornerRadius = 24;
            this.pChatInner.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pChatInner.InnerPadding = new System.Windows.Forms.Padding(6, 4, 6, 4);
            this.pChatInner.Location = new System.Drawing.Point(0, 356);
            this.pChatInner.Name = "pChatInner";
            this.pChatInner.Size = new System.Drawing.Size(460, 42);
            this.pChatInner.TabIndex = 12;
            // 
            // pbSend
            // 
            this.pbSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbSend.BackColor = System.Drawing.Color.White;
            this.pbSend.Image = global::welsalor.Properties.Resources.send;
            this.pbSend.InitialImage = null;
            this.pbSend.Location = new System.Drawing.Point(421, 7);
            this.pbSend.Margin = new System.Windows.Forms.Padding(2);
            this.pbSend.Name = "pbSend";
            this.pbSend.Size = new System.Drawing.Size(28, 28);
            this.pbSend.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbSend.TabIndex = 10;
            this.pbSend.TabStop = false;
            this.pbSend.Click += new System.EventHandler(this.pbSend_Click);
            // 
            // pAttach
            // 
            this.pAttach.BackColor = System.Drawing.Color.White;
            this.pAttach.Image = global::welsalor.Properties.Resources.attach;
            this.pAttach.InitialImage = null;
            this.pAttach.Location = new System.Drawing.Point(13, 7);
            this.pAttach.Margin = new System.Windows.Forms.Padding(2);
            this.pAttach.Name = "pAttach";
            this.pAttach.Size = new System.Drawing.Size(28, 28);
            this.pAttach.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pAttach.TabIndex = 8;
            this.pAttach.TabStop = false;
            this.pAttach.Click += new System.EventHandler(this.pAttach_Click);
            // 
            // tbMessage
            // 
            this.tbMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbMessage.Font = new System.Drawing.Font("Segoe UI Emoji", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbMessage.Location = new System.Drawing.Point(43, 10);
            this.tbMessage.Margin = new System.Windows.Forms.Padding(0);
            this.tbMessage.MaxLength = 2048;
            this.tbMessage.Multiline = true;
            this.tbMessage.Name = "tbMessage";
            this.tbMessage.Size = new System.Drawing.Size(375, 21);
            this.tbMessage.TabIndex = 9;
            this.tbMessage.TextChanged += new System.EventHandler(this.tbMessage_TextChanged);
            this.tbMessage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbMessage_KeyDown);
            this.tbMessage.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbMessage_KeyPress);
            // 
            // pActiveChatHeader
            // 
            this.pActiveChatHeader.BackgroundImage = global::welsalor.Properties.Resources.owner_bk;
            this.pActiveChatHeader.Controls.Add(this.lbHeaderSeparator);
            this.pActiveChatHeader.Controls.Add(this.lbHeaderSeparator2);
            this.pActiveChatHeader.Controls.Add(this.ActiveChatContactStatus);
            this.pActiveChatHeader.Controls.Add(this.ActiveChatContactDP);
            this.pActiveChatHeader.Controls.Add(this.ActiveChatContactName);
            this.pActiveChatHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pActiveChatHeader.Location = new System.Drawing.Point(0, 0);
            this.pActiveChatHeader.Name = "pActiveChatHeader";
            this.pActiveChatHeader.Size = new System.Drawing.Size(460, 63);
            this.pActiveChatHeader.TabIndex = 0;
            // 
            // lbHeaderSeparator
            // 
            this.lbHeaderSeparator.BackColor = System.Drawing.Color.White;
            this.lbHeaderSeparator.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbHeaderSeparator.Location = new System.Drawing.Point(1, 0);
            this.lbHeaderSeparator.Name = "lbHeaderSeparator";
            this.lbHeaderSeparator.Size = new System.Drawing.Size(1, 63);
            this.lbHeaderSeparator.TabIndex = 10;
            // 
            // lbHeaderSeparator2
            // 
            this.lbHeaderSeparator2.BackColor = System.Drawing.Color.Gray;
            this.lbHeaderSeparator2.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbHeaderSeparator2.Location = new System.Drawing.Point(0, 0);
            this.lbHeaderSeparator2.Name = "lbHeaderSeparator2";
            this.lbHeaderSeparator2.Size = new System.Drawing.Size(1, 63);
            this.lbHeaderSeparator2.TabIndex = 11;
            // 
            // ActiveChatContactStatus
            // 
            this.ActiveChatContactStatus.BackColor = System.Drawing.Color.Transparent;
            this.ActiveChatContactStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.ActiveChatContactStatus.Location = new System.Drawing.Point(79, 28);
            this.ActiveChatContactStatus.Margin = new System.Windows.Forms.Padding(0);
            this.ActiveChatContactStatus.Name = "ActiveChatContactStatus";
            this.ActiveChatContactStatus.Size = new System.Drawing.Size(348, 30);
            this.ActiveChatContactStatus.TabIndex = 8;
            // 
            // ActiveChatContactDP
            // 
            this.ActiveChatContactDP.Image = null;
            this.ActiveChatContactDP.Location = new System.Drawing.Point(13, 1);
            this.ActiveChatContactDP.Margin = new System.Windows.Forms.Padding(0);
            this.ActiveChatContactDP.Name = "ActiveChatContactDP";
            this.ActiveChatContactDP.Size = new System.Drawing.Size(60, 60);
            this.ActiveChatContactDP.TabIndex = 6;
            this.ActiveChatContactDP.TabStop = false;
            // 
            // ActiveChatContactName
            // 
            this.ActiveChatContactName.AutoSize = true;
            this.ActiveChatContactName.BackColor = System.Drawing.Color.Transparent;
            this.ActiveChatContactName.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ActiveChatContactName.Location = new System.Drawing.Point(79, 6);
            this.ActiveChatContactName.Margin = new System.Windows.Forms.Padding(0);
            this.ActiveChatContactName.Name = "ActiveChatContactName";
            this.ActiveChatContactName.Size = new System.Drawing.Size(44, 17);
            this.ActiveChatContactName.TabIndex = 7;
            this.ActiveChatContactName.Text = "Name";
            this.ActiveChatContactName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rPanel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(1, 64);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(388, 32);
            this.panel1.TabIndex = 16;
            // 
            // rPanel
            // 
            this.rPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rPanel.Controls.Add(this.pbClearSearch);
            this.rPanel.Controls.Add(this.pbSearch);
            this.rPanel.Controls.Add(this.tbSearchChat);
            this.rPanel.Location = new System.Drawing.Point(4, 0);
            this.rPanel.Name = "rPanel";
            this.rPanel.Size = new System.Drawing.Size(379, 28);
            this.rPanel.TabIndex = 15;
            // 
            // pbClearSearch
            // 
            this.pbClearSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbClearSearch.BackColor = System.Drawing.Color.Transparent;
            this.pbClearSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbClearSearch.Image = global::welsalor.Properties.Resources.cross;
            this.pbClearSearch.Location = new System.Drawing.Point(350, 2);
            this.pbClearSearch.Name = "pbClearSearch";
            this.pbClearSearch.Size = new System.Drawing.Size(24, 24);
            this.pbClearSearch.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbClearSearch.TabIndex = 16;
            this.pbClearSearch.TabStop = false;
            this.pbClearSearch.Visible = false;
            this.pbClearSearch.Click += new System.EventHandler(this.pbClearSearch_Click);
            // 
            // pbSearch
            // 
            this.pbSearch.BackColor = System.Drawing.Color.Transparent;
            this.pbSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbSearch.Image = global::welsalor.Properties.Resources.ic_search;
            this.pbSearch.Location = new System.Drawing.Point(5, 2);
            this.pbSearch.Name = "pbSearch";
            this.pbSearch.Size = new System.Drawing.Size(24, 24);
            this.pbSearch.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbSearch.TabIndex = 15;
            this.pbSearch.TabStop = false;
            this.pbSearch.Click += new System.EventHandler(this.pbSearch_Click);
            // 
            // tbSearchChat
            // 
            this.tbSearchChat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSearchChat.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbSearchChat.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbSearchChat.Location = new System.Drawing.Point(35, 4);
            this.tbSearchChat.Name = "tbSearchChat";
            this.tbSearchChat.PlaceHolder = "Ketik Nama atau HP ..";
            this.tbSearchChat.Size = new System.Drawing.Size(316, 17);
            this.tbSearchChat.TabIndex = 14;
            this.tbSearchChat.TextChanged += new System.EventHandler(this.tbSearchChat_TextChanged);
            // 
            // MenuOwner
            // 
            this.MenuOwner.Font = new System.Drawing.Font("Segoe UI Emoji", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MenuOwner.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnViewOwner,
            this.mnAddContact,
            this.mnBroadcast,
            this.mnSetting,
            this.mnExit});
            this.MenuOwner.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.MenuOwner.Name = "MenuOwner";
            this.MenuOwner.Size = new System.Drawing.Size(187, 124);
            // 
            // mnViewOwner
            // 
            this.mnViewOwner.Name = "mnViewOwner";
            this.mnViewOwner.Size = new System.Drawing.Size(186, 24);
            this.mnViewOwner.Text = "Edit Profil";
            this.mnViewOwner.Click += new System.EventHandler(this.mnViewOwner_Click);
            // 
            // mnAddContact
            // 
            this.mnAddContact.Name = "mnAddContact";
            this.mnAddContact.Size = new System.Drawing.Size(186, 24);
            this.mnAddContact.Text = "Tambah Kontak";
            this.mnAddContact.Click += new System.EventHandler(this.mnAddContact_Click);
            // 
            // mnBroadcast
            // 
            this.mnBroadcast.Name = "mnBroadcast";
            this.mnBroadcast.Size = new System.Drawing.Size(186, 24);
            this.mnBroadcast.Text = "Broadcast";
            this.mnBroadcast.Click += new System.EventHandler(this.mnBroadcast_Click);
            // 
            // mnSetting
            // 
            this.mnSetting.Name = "mnSetting";
            this.mnSetting.Size = new System.Drawing.Size(186, 24);
            this.mnSetting.Text = "Setting Program";
            this.mnSetting.Click += new System.EventHandler(this.mnSetting_Click);
            // 
            // mnExit
            // 
            this.mnExit.Name = "mnExit";
            this.mnExit.Size = new System.Drawing.Size(186, 24);
            this.mnExit.Text = "Keluar";
            this.mnExit.Click += new System.EventHandler(this.mnExit_Click);
            // 
            // pnlLeft
            // 
            this.pnlLeft.BackColor = System.Drawing.Color.Gainsboro;
            this.pnlLeft.Controls.Add(this.ListItemChat);
            this.pnlLeft.Controls.Add(this.panel1);
            this.pnlLeft.Controls.Add(this.PnlStatus);
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.Location = new System.Drawing.Point(0, 0);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Padding = new System.Windows.Forms.Padding(1);
            this.pnlLeft.Size = new System.Drawing.Size(390, 461);
            this.pnlLeft.TabIndex = 18;
            // 
            // ListItemChat
            // 
            this.ListItemChat.AutoScroll = true;
            this.ListItemChat.BackColor = System.Drawing.Color.White;
            this.ListItemChat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListItemChat.Location = new System.Drawing.Point(1, 96);
            this.ListItemChat.Margin = new System.Windows.Forms.Padding(2);
            this.ListItemChat.Name = "ListItemChat";
            this.ListItemChat.Size = new System.Drawing.Size(388, 364);
            this.ListItemChat.TabIndex = 3;
            // 
            // PnlStatus
            // 
            this.PnlStatus.BackgroundImage = global::welsalor.Properties.Resources.owner_bk;
            this.PnlStatus.Controls.Add(this.lbOwnerStatus);
            this.PnlStatus.Controls.Add(this.label1);
            this.PnlStatus.Controls.Add(this.lbOwnerName);
            this.PnlStatus.Controls.Add(this.pBoxOwner);
            this.PnlStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.PnlStatus.Location = new System.Drawing.Point(1, 1);
            this.PnlStatus.Margin = new System.Windows.Forms.Padding(2);
            this.PnlStatus.Name = "PnlStatus";
            this.PnlStatus.Size = new System.Drawing.Size(388, 63);
            this.PnlStatus.TabIndex = 2;
            // 
            // lbOwnerStatus
            // 
            this.lbOwnerStatus.BackColor = System.Drawing.Color.Transparent;
            this.lbOwnerStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbOwnerStatus.Location = new System.Drawing.Point(64, 25);
            this.lbOwnerStatus.Name = "lbOwnerStatus";
            this.lbOwnerStatus.Size = new System.Drawing.Size(294, 35);
            this.lbOwnerStatus.TabIndex = 1;
            this.lbOwnerStatus.Text = "Status";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(355, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 27);
            this.label1.TabIndex = 5;
            this.label1.Text = "≡";
            this.label1.Click += new System.EventHandler(this.picChangeOwner_Click);
            // 
            // lbOwnerName
            // 
            this.lbOwnerName.AutoSize = true;
            this.lbOwnerName.BackColor = System.Drawing.Color.Transparent;
            this.lbOwnerName.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbOwnerName.Location = new System.Drawing.Point(64, 6);
            this.lbOwnerName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbOwnerName.Name = "lbOwnerName";
            this.lbOwnerName.Size = new System.Drawing.Size(48, 18);
            this.lbOwnerName.TabIndex = 0;
            this.lbOwnerName.Text = "Name";
            // 
            // pBoxOwner
            // 
            this.pBoxOwner.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pBoxOwner.Image = null;
            this.pBoxOwner.Location = new System.Drawing.Point(1, 1);
            this.pBoxOwner.Name = "pBoxOwner";
            this.pBoxOwner.Size = new System.Drawing.Size(60, 60);
            this.pBoxOwner.TabIndex = 4;
            this.pBoxOwner.TabStop = false;
            // 
            // MenuAttach
            // 
            this.MenuAttach.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnAttachPicture,
            this.mnAttachFile});
            this.MenuAttach.Name = "MenuAttach";
            this.MenuAttach.Size = new System.Drawing.Size(117, 48);
            // 
            // mnAttachPicture
            // 
            this.mnAttachPicture.Name = "mnAttachPicture";
            this.mnAttachPicture.Size = new System.Drawing.Size(116, 22);
            this.mnAttachPicture.Text = "Gambar";
            this.mnAttachPicture.Click += new System.EventHandler(this.mnAttachPicture_Click);
            // 
            // mnAttachFile
            // 
            this.mnAttachFile.Name = "mnAttachFile";
            this.mnAttachFile.Size = new System.Drawing.Size(116, 22);
            this.mnAttachFile.Text = "File";
            this.mnAttachFile.Click += new System.EventHandler(this.mnAttachFile_Click);
            // 
            // TabChat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlRight);
            this.Controls.Add(this.pnlLeft);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "TabChat";
            this.Size = new System.Drawing.Size(850, 461);
            this.MenuContact.ResumeLayout(false);
            this.pnlRight.ResumeLayout(false);
            this.panelChat.ResumeLayout(false);
            this.pnlAttachment.ResumeLayout(false);
            this.pnlAttachment.PerformLayout();
            this.pChatInner.ResumeLayout(false);
            this.pChatInner.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSend)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pAttach)).EndInit();
            this.pActiveChatHeader.ResumeLayout(false);
            this.pActiveChatHeader.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.rPanel.ResumeLayout(false);
            this.rPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbClearSearch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearch)).EndInit();
            this.MenuOwner.ResumeLayout(false);
            this.pnlLeft.ResumeLayout(false);
            this.PnlStatus.ResumeLayout(false);
            this.PnlStatus.PerformLayout();
            this.MenuAttach.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        
        /// <summary>
        /// One player shared by all instances; NotifySoundAndFlash and OnFeed play it unless the
        /// "NotifSound" setting reads "0".
        /// </summary>
        private static System.Media.SoundPlayer m_player = new System.Media.SoundPlayer(welsalor.Properties.Resources.notif);
        
        internal System.Windows.Forms.Panel pnlLeft;
        private PictureBox pbSend;
        private ContextMenuStrip MenuAttach;
        private ToolStripMenuItem mnAttachPicture;
        private ToolStripMenuItem mnAttachFile;
        internal ContactList ListItemChat;
        internal PictureBoxFrame pBoxOwner;
        private Panel pActiveChatHeader;
        private Label lbHeaderSeparator;
        internal ShadowLabel ActiveChatContactStatus;
        internal PictureBoxFrame ActiveChatContactDP;
        internal ShadowLabel ActiveChatContactName;
        private Label lbHeaderSeparator2;
        #endregion

        /// <summary>
        /// Instance is assigned before the designer code runs, and m_listChat is created
        /// afterwards; both are in place before OnLoad can use them.
        /// </summary>
        public TabChat()
        {
            Instance = this;            
            InitializeComponent();
            m_listChat = new System.Collections.Generic.List<ActiveChat>();
        }

        /// <summary>
        /// Shown by MenuContact_Opening only for contacts whose IsServerPOS is true.
        /// </summary>
        ToolStripMenuItem mnChatManual;

        /// <summary>
        /// The setter is the only path that swaps the visible conversation; ShowConversation calls
        /// it after finding or creating the chat.
        /// </summary>
        internal ActiveChat ActiveTabChat
        {
            get
            {
                return m_activeChat;
            }
            set
            {
                // Assigning the chat already shown does nothing, so clicking the open contact
                // again neither re-adds the control nor overwrites the box with the stored draft.
                if (value == m_activeChat) return;
                
                // The old chat only leaves panelChat; it stays in m_listChat with its own state.
                if (m_activeChat != null)
                    panelChat.Controls.Remove(m_activeChat);
                m_activeChat = value;
                panelChat.SuspendLayout();
                panelChat.Controls.Add(value);
                // Puts the new chat at the front of panelChat's z-order, ahead of the attachment
                // and compose bars.
                value.BringToFront();
                panelChat.ResumeLayout();

                // Each chat carries its own pending attachment, so the bar is rebuilt from the new
                // chat's Attachment and AttachmentText.
                if (value.Attachment == null)
                {
                    pnlAttachment.Visible = false;
                }
                else
                {
                    lblAttachment.Text = value.AttachmentText;                
                    pnlAttachment.Visible = true;
                }

                var contact = value.Contact;
                // The picture falls back in order: the contact's own DP, then the server default
                // for POS contacts, then the generic default.
                ActiveChatContactDP.Image = contact.DP != null ? contact.DP.Image : contact.IsServerPOS ? ImageUtil.DPDefaultServer : ImageUtil.DPDefault;
                ActiveChatContactName.Text = contact.Name;
                // UpdateActiveChatContactStatus reads m_activeChat, so this call must come after
                // the field is assigned above.
                UpdateActiveChatContactStatus(contact.IsOnline(DateTime.Now));

                // Setting Text raises tbMessage_TextChanged, which writes the draft back into the
                // now-active chat and resizes the box to fit it.
                tbMessage.Text = value.LastChatText;
                value.PrepareConversation();
                ActiveControl = tbMessage;

                // Replies come back through the OnLastActivity callback registered in OnLoad.
                ChatAPI.Network.RequestFriendsLastActivity();
            }
        }

        /// <summary>
        /// The right pane stays hidden until a conversation is chosen. The three callbacks may fire
        /// off the UI thread, which is why each one checks InvokeRequired.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            RefreshListChat();
            RefreshDataOwner();
            pnlRight.Visible = false;            
            ChatAPI.DataStorage.OnUnprocessedIncomingChat = OnUnprocessedIncomingChat;
            ChatAPI.DataStorage.OnFeed = OnFeed;
            ChatAPI.DataStorage.OnLastActivity = OnLastActivity;

            var path = ChatAPI.DataStorage.Setting.Read("ChatWallpaper");
            if(!string.IsNullOrEmpty(path))
            {
                try
                {
                    // Any failure to load the file is swallowed, and the check below then supplies
                    // the bundled default.
                    ChatWallpaper = Image.FromFile(path);
                }
                catch { }

            }
            if(ChatWallpaper == null)
                ChatWallpaper = welsalor.Properties.Resources.bg_chat_default;

            base.OnLoad(e);
        }
        
        /// <summary>
        /// Copies the owner's picture, name and status into the left header; it falls back to the
        /// default picture when the owner has no DP.
        /// </summary>
        internal void RefreshDataOwner()
        {
            pBoxOwner.Image = ChatAPI.DataStorage.Owner.DP != null ? ChatAPI.DataStorage.Owner.DP.Image : ImageUtil.DPDefault;
            lbOwnerName.Text = ChatAPI.DataStorage.Owner.Name;
            lbOwnerStatus.Text = ChatAPI.DataStorage.Owner.Status;
        }

        /// <summary>
        /// Items are placed chats first, then contacts, in an array sized exactly to both inputs.
        /// An existing ItemContact is reused when one is found, and only new items get the click
        /// handler and MenuContact. Chat rows show their last message, and contact rows show the
        /// contact's status text.
        /// </summary>
        void RefreshListChat(ChatAPI.ChatMessage[] chats, ChatAPI.Contact[] contacts)
        {
            var items = new ItemContact[chats.Length + contacts.Length];
            int itemIdx = 0;
            foreach(var chat in chats)
            {
                var item = ListItemChat.GetControl(chat.Contact);
                if(item == null)
                {
                    item = new ItemContact(chat.Contact);
                    item.Setup(ItemContact_Click, MenuContact);
                }
                item.UpdateContact();
                item.UpdateStatus(chat);
                items[itemIdx] = item;
                itemIdx++;
            }

            foreach(var contact in contacts)
            {
                var item = ListItemChat.GetControl(contact);
                if(item == null)
                {
                    item = new ItemContact(contact);
                    item.Setup(ItemContact_Click, MenuContact);
                }
                item.UpdateContact();
                item.UpdateStatus(contact.Status);
                items[itemIdx] = item;

                itemIdx++;
            }
            ListItemChat.Display(items);
        }

        /// <summary>
        /// Splits the search hits into those with a recent chat and those without, each part
        /// keeping the order FindContacts returned, then shows them through the array overload.
        /// </summary>
        void RefreshListChat(string criteria)
        {
            var contacts = ChatAPI.DataStorage.FindContacts(criteria);

            var outContacts = new System.Collections.Generic.List<ChatAPI.Contact>();
            var outChats = new System.Collections.Generic.List<ChatAPI.ChatMessage>();
            foreach(var contact in contacts)
            {
                var chat = ChatAPI.DataStorage.GetRecentChat(contact);
                if(chat == null)
                {
                    outContacts.Add(contact);

                }
                else
                {
                    outChats.Add(chat);
                }
            }
            RefreshListChat(outChats.ToArray(), outContacts.ToArray());
        }

        /// <summary>
        /// Example: if GetSortedContacts gives A, B, C and only B has a recent chat, the list shows
        /// B's chat, then A, then C.
        /// </summary>
        internal void RefreshListChat()
        {
            RefreshListChat(ChatAPI.DataStorage.GetSortedRecentChats(), GetContactsHaveNoRecentChat());
        }
        
        private static ChatAPI.Contact[] GetContactsHaveNoRecentChat()
        {
            var sortedContacts = ChatAPI.DataStorage.GetSortedContacts();

            var noChatYetContacts = new System.Collections.Generic.List<ChatAPI.Contact>();

            foreach(var contact in sortedContacts)
            {
                if(ChatAPI.DataStorage.GetRecentChat(contact) == null)
                    noChatYetContacts.Add(contact);
            }

            return noChatYetContacts.ToArray();
        }

        /// <summary>
        /// ProfileForm reads the static CurrentContact, so it must be set before the form is built;
        /// the header is refreshed after the modal dialog closes.
        /// </summary>
        void ViewOwnerProfile()
        {
            ProfileForm.CurrentContact = ChatAPI.DataStorage.Owner;
            using (var f = new ProfileForm())
                f.ShowDialog();
            RefreshDataOwner();
        }

        /// <summary>
        /// Runs on every keystroke. Empty text restores the full list and hides the clear icon. One
        /// character shows the icon but leaves the list as it is, and two or more characters filter
        /// it: "a" changes nothing, "ab" searches.
        /// </summary>
        void PrivateSearch()
        {
            var criteria = tbSearchChat.Text.Trim();
            if (criteria.Length == 0)
            {
                pbClearSearch.Visible = false;
                RefreshListChat();
            }
            else
            {
                pbClearSearch.Visible = true;
                if (criteria.Length >= 2)
                    RefreshListChat(criteria);
            }
        }        

        /// <summary>
        /// With no cached ActiveChat, the stored conversation is cleared directly; otherwise the
        /// chat object clears itself.
        /// </summary>
        internal void ClearChat(ChatAPI.Contact c)
        {
            var activeChat = FindChat(c);
            if (activeChat == null)
            {
                c.GetConversation().Clear();
                return;
            }
                
            activeChat.Clear();            
        }

        /// <summary>
        /// Drops the cached chat for the contact, detaches it if it is the one shown, and then
        /// hides the right pane.
        /// </summary>
        void RemoveActiveChat(ChatAPI.Contact c)
        {
            var activeChat = FindChat(c);
            if (activeChat != null)
            {
                m_listChat.Remove(activeChat);
                if (m_activeChat == activeChat)
                {
                    m_activeChat = null;
                    panelChat.Controls.Remove(activeChat);
                }

                pnlRight.Visible = false;
            }
        }

        /// <summary>
        /// The menu item's owner is MenuContact, whose SourceControl is whatever was right-clicked:
        /// either the ItemContact or one of its direct children, whose Parent is then the item.
        /// </summary>
        static ChatAPI.Contact GetContactClick(object sender)
        {
            var sourceControl = ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
            var item = sourceControl as ItemContact;
            if (item == null)
                item = (ItemContact)sourceControl.Parent;

            return item.Contact;
        }

        /// <summary>
        /// Resolves the clicked item the same way as GetContactClick, then sets the block item's
        /// text to match the contact's current state.
        /// </summary>
        private void MenuContact_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var sourceControl = ((ContextMenuStrip)sender).SourceControl;
            var item = sourceControl as ItemContact;
            if (item == null)
                item = (ItemContact)sourceControl.Parent;

            var contact = item.Contact;
            mnBlockContact.Text = contact.IsBlocked ? "Buka Blokir" : "Blokir Kontak";

            mnChatManual.Visible = contact.IsServerPOS;
        }

        /// <summary>
        /// Passes true so that a POS contact opens the plain chat view instead of TrxForm.
        /// </summary>
        private void mnChatManual_Click(object sender, EventArgs e)
        {
            var c = GetContactClick(sender);
            ShowConversation(c, true);
        }

        /// <summary>
        /// The dialog is modal, so the list is rebuilt only after it closes.
        /// </summary>
        private void mnViewProfile_Click(object sender, EventArgs e)
        {            
            ProfileForm.CurrentContact = GetContactClick(sender);
            using (var f = new ProfileForm())
                f.ShowDialog();
            RefreshListChat();
        }

        private void mnClearChat_Click(object sender, EventArgs e)
        {
            ClearChat(GetContactClick(sender));
            RefreshListChat();
        }

        /// <summary>
        /// Unblocking happens at once with an info popup. Blocking first asks for Yes, then drops
        /// any cached chat for the contact.
        /// </summary>
        private void mnBlockContact_Click(object sender, EventArgs e)
        {
            var c = GetContactClick(sender);
            if (c.IsBlocked)
            {
                ChatAPI.DataStorage.UnblockContact(c);
                ChatAPI.Popup.Info("Blokir telah dibuka untuk " + c.Name + " ID " + c.ID);
                RefreshListChat();
            }
            else
            {                                
                if (MessageBox.Show("Anda akan MEMBLOKIR " + c.Name + "\r\nID " + c.ID + "\r\n\r\nLanjutkan?", MainForm.Instance.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {  
                    ChatAPI.DataStorage.BlockContact(c);
                    RemoveActiveChat(c);
                    RefreshListChat();
                }
            }
        }

        /// <summary>
        /// After confirmation, the contact is deleted from storage, its cached chat is dropped, and
        /// the list is rebuilt.
        /// </summary>
        private void mnRemoveContact_Click(object sender, EventArgs e)
        {
            var c = GetContactClick(sender);
            if (MessageBox.Show("Anda akan MENGHAPUS " + c.Name + "\r\nID " + c.ID + "\r\n\r\nLanjutkan?", null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ChatAPI.DataStorage.RemoveContact(c);
                RemoveActiveChat(c);
                RefreshListChat();
            }
        }
        
        /// <summary>
        /// The click may come from the item itself or from one of its child controls, so the
        /// sender's Parent is used when the sender is not an ItemContact.
        /// </summary>
        void ItemContact_Click(object sender, EventArgs e)
        {
            var item = sender as ItemContact;
            if (item == null)
                item = (ItemContact)((Control)sender).Parent;

            ShowConversation(item.Contact);
        }

        private void tbSearchChat_TextChanged(object sender, EventArgs e)
        {
            PrivateSearch();
        }

        private void pbSearch_Click(object sender, EventArgs e)
        {
            PrivateSearch();
        }

        /// <summary>
        /// Changing the text raises tbSearchChat_TextChanged, which runs PrivateSearch on the now
        /// empty criteria and restores the full list.
        /// </summary>
        private void pbClearSearch_Click(object sender, EventArgs e)
        {
            tbSearchChat.Text = null;
        }

        /// <summary>
        /// Linear search that matches by ID rather than by reference, so another Contact instance
        /// with the same ID finds the same cached chat.
        /// </summary>
        ActiveChat FindChat(ChatAPI.Contact c)
        {
            foreach (var activeChat in m_listChat)
            {
                if (c.ID == activeChat.Contact.ID)
                    return activeChat;
            }
            return null;
        }

        /// <summary>
        /// Each cached chat is told whether it is the one on screen, and then the host panel is
        /// repainted.
        /// </summary>
        internal void InvalidateAllConversation()
        {
            foreach (var activeChat in m_listChat) 
            {
                if(activeChat != null)
                    activeChat.InternalInvalidate(m_activeChat == activeChat);
            }
            panelChat.Invalidate();
        }

        internal void ShowConversation(ChatAPI.Contact c)
        {
            ShowConversation(c, false);
        }

        /// <summary>
        /// Checks run in order: POS contacts go to TrxForm unless useLegacyChatForPos is true, and
        /// blocked contacts get an error popup. Only then is the item highlighted, the chat tab
        /// selected when pnlLeft is hosted elsewhere, and the chat found or created and made
        /// active.
        /// </summary>
        void ShowConversation(ChatAPI.Contact c, bool useLegacyChatForPos)
        {
            if (!useLegacyChatForPos && c.IsServerPOS)
            {
                TrxForm.Show(c);
                return;
            }

            if (c.IsBlocked)
            {
                ChatAPI.Popup.Error("Kontak TERBLOKIR");
                return;
            }

            // set active item color
            if (m_lastActiveItem != null)
                m_lastActiveItem.Active = false;

            var active_item = ListItemChat.GetControl(c);
            if(active_item != null)
            {
                // Resets the bold, green new-message style that OnUnprocessedIncomingChat applies.
                active_item.ContactStatus.Font = ItemContact.NormalMessageFont;
                active_item.ContactStatus.ForeColor = Color.FromArgb(50, 50, 50);
                m_lastActiveItem = active_item;
                active_item.Active = true;
            }

            // switch to chat tab, if we're not currently there
            if (pnlLeft.Parent != this)
                MainForm.Instance.SelectTabChat();
                       

            // show conversation for selected contact          
            pnlRight.Visible = true;
            var activeChat = FindChat(c);
            if (activeChat == null)
            {
                activeChat = new ActiveChat(c);
                m_listChat.Add(activeChat);
            }
            
            ActiveTabChat = activeChat;
        }

        private void pbSend_Click(object sender, EventArgs e)
        {
            SendChat();
        }

        /// <summary>
        /// Sends the trimmed text; Clear raises TextChanged, which empties the stored draft. The
        /// list is then rebuilt so the contact takes its new place among the sorted recent chats.
        /// </summary>
        void SendChat()
        {
            ActiveTabChat.SendChat(tbMessage.Text.Trim());
            tbMessage.Clear();
            pnlAttachment.Visible = false;            
            RefreshListChat();
        }

        /// <summary>
        /// KeyCode ignores modifiers, so Shift+Enter sends as well; the matching KeyPress handler
        /// drops the newline characters so they never reach the box.
        /// </summary>
        private void tbMessage_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                SendChat();
            }
        }

        private void tbMessage_KeyPress(object sender, KeyPressEventArgs e)
        {
            if(e.KeyChar == '\r' || e.KeyChar == '\n')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Saves the draft and grows the box by 21 px per line, up to 5 lines, after which a
        /// scrollbar appears. Example: 3 lines gives a 63 px box and an 84 px row (63 + 12 + 9); 7
        /// lines is capped at 5, giving 105 px and 126 px. A count of 0 or less returns without
        /// resizing.
        /// </summary>
        private void tbMessage_TextChanged(object sender, EventArgs e)
        {
            ActiveTabChat.LastChatText = tbMessage.Text;
            
            var tb = tbMessage;
            int numLine = Win32Native.LineCount(tb);
            if (numLine <= 5)
            {
                tb.ScrollBars = ScrollBars.None;
                if (numLine <= 0)
                    return;
            }
            else
            {
                tb.ScrollBars = ScrollBars.Vertical;
                numLine = 5;
            }

            int newH = 21 * numLine;
            pChatInner.Height = newH + 12 + 9;
            tb.Height = newH;
        }

        private void pAttach_Click(object sender, EventArgs e)
        {
            // The negative Y offset of the menu's own height opens it above the icon.
            MenuAttach.Show(pAttach, 0, -MenuAttach.Height);
            MenuAttach.Show(pAttach, 0, -MenuAttach.Height);
        }

        /// <summary>
        /// Discards only the pending attachment; the typed text stays.
        /// </summary>
        private void pClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ActiveTabChat.Attachment = null;
            pnlAttachment.Visible = false;
        }

        /// <summary>
        /// The chosen image is compressed with a limit of 1024 and stored with a ".jpg" extension,
        /// and the source image is disposed afterwards. The label reports the original size, for
        /// example "Gambar ukuran 1920 x 1080".
        /// </summary>
        private void mnAttachPicture_Click(object sender, EventArgs e)
        {
            var img = ImageUtil.BrowseImage();
            if (img != null && ActiveTabChat.Contact != null)
            {
                lblAttachment.Text = ActiveTabChat.AttachmentText = "Gambar ukuran " + img.Width + " x " + img.Height;
                ActiveTabChat.Attachment = new ChatAPI.Attachment(".jpg", ImageUtil.Compress(img, 1024));
                img.Dispose();
                pnlAttachment.Visible = true;
            }
        }

        /// <summary>
        /// Cancelling leaves FileName empty, so nothing happens. The limit is 20 × 1024 × 1024 =
        /// 20971520 bytes, and the label shows the raw byte count.
        /// </summary>
        private void mnAttachFile_Click(object sender, EventArgs e)
        {
            var ofd = new OpenFileDialog();
            ofd.ShowDialog();

            var filePath = ofd.FileName;
            if (!string.IsNullOrEmpty(filePath))
            {
                var fileInfo = new System.IO.FileInfo(filePath);
                var fileSize = fileInfo.Length;
                if (fileSize > 20L * 1024 * 1024)
                {
                    ChatAPI.Popup.Error("File terlalu besar, maksimum 20 MB");
                    return;
                }

                lblAttachment.Text = ActiveTabChat.AttachmentText = "File ukuran " + fileSize + " byte";
                ActiveTabChat.Attachment = new ChatAPI.Attachment(filePath);
                pnlAttachment.Visible = true;
            }
        }

        /// <summary>
        /// Opens the owner menu at an offset of (-155, 29) relative to the clicked "≡" label.
        /// </summary>
        private void picChangeOwner_Click(object sender, EventArgs e)
        {
            MenuOwner.Show((Control)sender, -155, 29);
        }
        
        /// <summary>
        /// Re-invokes itself on the UI thread, rebuilds the list, then marks the sender's row with
        /// the new-message style. The sound is forced on here, and the window flashes only when it
        /// is not foreground.
        /// </summary>
        void OnUnprocessedIncomingChat(ChatAPI.ChatMessage chat)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<ChatAPI.ChatMessage>(OnUnprocessedIncomingChat), chat);
                return;
            }

            RefreshListChat();

            if(chat != null)
            {
                var item = ListItemChat.GetControl(chat.Contact);
                if(item != null)
                {
                    item.ContactStatus.Font = ItemContact.NewMessageFont;
                    item.ContactStatus.ForeColor = Color.DarkGreen;
                    NotifySoundAndFlash(true);
                }
            }
        }        

        /// <summary>
        /// Updates the contact's online dot in the list; the header is refreshed only when this
        /// exact Contact object is the active chat's contact.
        /// </summary>
        void OnLastActivity(ChatAPI.Contact contact)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<ChatAPI.Contact>(OnLastActivity), contact);
                return;
            }

            var item = ListItemChat.GetControl(contact);
            if (item != null)
            {
                var online = contact.IsOnline(DateTime.Now);
                item.ContactDP.Online = online;

                if (m_activeChat != null && contact == m_activeChat.Contact)
                    UpdateActiveChatContactStatus(online);
            }
        }

        /// <summary>
        /// Reads m_activeChat, so it needs a chat to be active; the text comes from the contact's
        /// LastActivity, not from the online flag.
        /// </summary>
        internal void UpdateActiveChatContactStatus(bool online)
        {
            ActiveChatContactDP.Online = online;
            ActiveChatContactStatus.Text = ChatAPI.Util.LocalFormatDateStatus(m_activeChat.Contact.LastActivity);
        }

        /// <summary>
        /// Cases: (true, foreground) plays sound only; (false, foreground) does nothing; (either,
        /// background) plays sound and flashes. A "NotifSound" setting of "0" mutes the sound but
        /// not the flash.
        /// </summary>
        internal static void NotifySoundAndFlash(bool mustPlaySound)
        {
            bool foreground = Win32Native.IsTopMost(MainForm.Instance);
            if (mustPlaySound || !foreground)
            {
                if (!String.Equals(ChatAPI.DataStorage.Setting.Read("NotifSound"), "0"))
                    m_player.Play();
            }
            if (!foreground)                
                Win32Native.Flash(MainForm.Instance);
        }

        /// <summary>
        /// Plays the sound whether or not the window is foreground, refreshes the feed tab and the
        /// chat list, and passes POS contacts on to TrxForm.Get.
        /// </summary>
        void OnFeed(ChatAPI.Feed feed)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<ChatAPI.Feed>(OnFeed), feed);
                return;
            }

            if (!String.Equals(ChatAPI.DataStorage.Setting.Read("NotifSound"), "0"))
                m_player.Play();

            TabFeed.Instance.RefreshFeed();
            RefreshListChat();

            if (feed.Contact.IsServerPOS)
                TrxForm.Get(feed.Contact, false, false);
        }

        private void mnViewOwner_Click(object sender, EventArgs e)
        {
            ViewOwnerProfile();
        }

        private void mnAddContact_Click(object sender, EventArgs e)
        {
            using (var f = new AddContactForm())
                f.ShowDialog();
        }

        private void mnBroadcast_Click(object sender, EventArgs e)
        {
            using (var f = new BroadcastForm())
                f.ShowDialog();
        }

        private void mnSetting_Click(object sender, EventArgs e)
        {
            using (var f = new welsalor.Themes.SettingForm())
                f.ShowDialog();
        }

        /// <summary>
        /// Closes the form that hosts this control, not just the tab.
        /// </summary>
        private void mnExit_Click(object sender, EventArgs e)
        {
            this.FindForm().Close();
        }
    }
}
