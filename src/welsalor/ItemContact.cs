/*
 * A row in the contact list showing a contact's picture, name and status line, with a menu button
 * on the right. Setup wires one click handler, the hover handlers and a context menu to the row
 * and its direct children. Hovering and the Active flag recolor the row with the theme highlight;
 * NotifyThemeChanges reapplies that color after the theme changes. The menu button opens the same
 * context menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    [System.ComponentModel.DesignerCategory("")]
    class ItemContact : UserControl, ITheme
    {
        /// <summary>
        /// While the status label uses this font, the hover handlers leave its color alone.
        /// </summary>
        public static Font NewMessageFont = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold);
        public static Font NormalMessageFont = new Font("Microsoft Sans Serif", 9.75f);
        internal Label ContactStatus;
        internal ShadowLabel ContactName;
        private Label LblLine;
        private PictureBox pbMenu;
        private Label lbBottomBorder;
        internal PictureBoxFrame ContactDP;
        public Contact Contact;

        bool m_active;

        void InitializeComponent()
        {
            ContactStatus = new Label();
            ContactName = new ShadowLabel();
            LblLine = new Label();
            ContactDP = new PictureBoxFrame();
            pbMenu = new PictureBox();
            lbBottomBorder = new Label();
            ((System.ComponentModel.ISupportInitialize)(pbMenu)).BeginInit();
            SuspendLayout();
            // 
            // ContactStatus
            // 
            ContactStatus.Font = new Font("Microsoft Sans Serif", 9.75F);
            ContactStatus.ForeColor = Color.FromArgb(50, 50, 50);
            ContactStatus.Location = new Point(64, 25);
            ContactStatus.Margin = new Padding(0);
            ContactStatus.Name = "ContactStatus";
            ContactStatus.Size = new Size(300, 32);
            ContactStatus.TabIndex = 5;
            ContactStatus.Text = "Status";
            ContactStatus.UseMnemonic = false;
            // 
            // ContactName
            // 
            ContactName.AutoSize = true;
            ContactName.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold);
            ContactName.Location = new Point(64, 5);
            ContactName.Margin = new Padding(0);
            ContactName.Name = "ContactName";
            ContactName.Size = new Size(44, 17);
            ContactName.TabIndex = 4;
            ContactName.Text = "Name";
            ContactName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LblLine
            // 
            LblLine.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            LblLine.BackColor = Color.FromArgb(237, 237, 237);
            LblLine.Location = new Point(-3, 64);
            LblLine.Name = "LblLine";
            LblLine.Size = new Size(391, 1);
            LblLine.TabIndex = 6;
            // 
            // ContactDP
            // 
            ContactDP.Image = null;
            ContactDP.Location = new Point(1, 1);
            ContactDP.Margin = new Padding(0);
            ContactDP.Name = "ContactDP";
            ContactDP.Size = new Size(60, 60);
            ContactDP.TabIndex = 3;
            ContactDP.TabStop = false;
            // 
            // pbMenu
            // 
            pbMenu.BackgroundImageLayout = ImageLayout.None;
            pbMenu.Location = new Point(361, 11);
            pbMenu.Name = "pbMenu";
            pbMenu.Size = new Size(20, 33);
            pbMenu.TabIndex = 7;
            pbMenu.TabStop = false;
            // 
            // lbBottomBorder
            // 
            lbBottomBorder.BackColor = Color.FromArgb(235, 235, 235);
            lbBottomBorder.Dock = DockStyle.Bottom;
            lbBottomBorder.Location = new Point(0, 62);
            lbBottomBorder.Name = "lbBottomBorder";
            lbBottomBorder.Size = new Size(388, 1);
            lbBottomBorder.TabIndex = 8;
            // 
            // ItemContact
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            Controls.Add(pbMenu);
            Controls.Add(lbBottomBorder);
            Controls.Add(ContactStatus);
            Controls.Add(LblLine);
            Controls.Add(ContactDP);
            Controls.Add(ContactName);
            Margin = new Padding(0);
            Name = "ItemContact";
            Size = new Size(388, 63);
            ((System.ComponentModel.ISupportInitialize)(pbMenu)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The contact may be null, as from the parameterless constructor; the status then keeps
        /// its placeholder text, and UpdateContact needs a contact.
        /// </summary>
        public ItemContact(Contact contact)
        {
            SetStyle(
                ControlStyles.Selectable |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);

            InitializeComponent();
            Contact = contact;

            if (contact != null)
                ContactStatus.Text = contact.Status;
        }

        public ItemContact()
            : this(null)
        {
        }

        public void UpdateContact()
        {
            // The contact's own picture wins, then the default server picture for a POS server,
            // then the plain default.
            ContactDP.Image = Contact.DP != null ? Contact.DP.Image : Contact.IsServerPOS ? ImageUtil.DPDefaultServer : ImageUtil.DPDefault;
            ContactName.Text = Contact.Name;
        }

        public void UpdateStatus(string status)
        {
            ContactStatus.Text = status;
        }

        public void UpdateStatus(ChatMessage chat)
        {
            // Shows the message text and its local time joined by " | ".
            UpdateStatus(chat.Message + " | " + Util.LocalFormatDate(chat.Time));
        }

        /// <summary>
        /// Only direct children are wired, and the menu button gets the menu handler instead of the
        /// row click. Each call adds the handlers again.
        /// </summary>
        public void Setup(EventHandler clickHandler, ContextMenuStrip menu)
        {
            foreach (Control ct in Controls)
            {
                if (ct != pbMenu)
                    ct.Click += clickHandler;

                ct.MouseEnter += OnMouseEnter;
                ct.MouseLeave += OnMouseLeave;
                ct.ContextMenuStrip = menu;
            }

            Click += clickHandler;
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
            ContextMenuStrip = menu;
            pbMenu.Click += OnMouseClickMenu;
        }

        public bool Active
        {
            get { return m_active; }
            set
            {
                m_active = value;
                // An active row keeps the theme highlight and black status text whether or not the
                // pointer is over it.
                BackColor = value ? ImageUtil.Highlight(DataStorage.Setting.Themes, 140) : Color.White;
                ContactStatus.ForeColor = value ? Color.Black : Color.FromArgb(50, 50, 50);
            }
        }

        /// <summary>
        /// The highlight is computed from the current theme, so an active row sets it again to pick
        /// up new colors.
        /// </summary>
        public void NotifyThemeChanges()
        {
            if (m_active)
                Active = true;
        }

        /// <summary>
        /// Children fire their own enter and leave events, so moving from the row onto a child runs
        /// leave and then enter; the menu icon shows its hover form only over the button itself.
        /// </summary>
        private void OnMouseEnter(object sender, EventArgs e)
        {
            if (!m_active)
                BackColor = ImageUtil.Highlight(DataStorage.Setting.Themes, 140);

            if (ContactStatus.Font != NewMessageFont) ContactStatus.ForeColor = Color.Black;
            pbMenu.BackgroundImage = sender == pbMenu ? Properties.Resources.ic_more_hover : Properties.Resources.ic_more;
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            if (!m_active)
            {
                BackColor = Color.White;
                if (ContactStatus.Font != NewMessageFont) ContactStatus.ForeColor = Color.FromArgb(50, 50, 50);
            }

            // Leaving the button switches its icon back to the plain one; leaving any other part
            // hides it.
            pbMenu.BackgroundImage = sender == pbMenu ? Properties.Resources.ic_more : null;
        }

        private void OnMouseClickMenu(object sender, EventArgs e)
        {
            ContextMenuStrip.Show((Control)sender, -155, 29);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ContactStatus.Width = Width - 88;
            pbMenu.Left = Width - 27;
        }
    }
}
