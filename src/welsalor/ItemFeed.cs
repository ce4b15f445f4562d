using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// One row of the feed tab: the contact's picture and name, what changed and when.
    /// </summary>
    [System.ComponentModel.DesignerCategory("")]
    class ItemFeed : UserControl
    {
        private PictureBoxFrame pbPicture;
        private Label lbName;
        private Label lbTime;
        private Label lbChange;

        Feed m_feed;
        /// <summary>
        /// The parent whose Resize this row listens to, kept so the handler can be removed later.
        /// </summary>
        Control m_host;

        void InitializeComponent()
        {
            pbPicture = new PictureBoxFrame();
            lbName = new Label();
            lbTime = new Label();
            lbChange = new Label();
            SuspendLayout();
            // 
            // pbPicture
            // 
            pbPicture.Location = new Point(4, 4);
            pbPicture.Name = "pbPicture";
            pbPicture.Size = new Size(60, 60);
            // 
            // lbName
            // 
            lbName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lbName.AutoEllipsis = true;
            lbName.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold);
            lbName.Location = new Point(70, 4);
            lbName.Name = "lbName";
            lbName.Size = new Size(176, 20);
            // 
            // lbTime
            // 
            lbTime.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lbTime.ForeColor = Color.Gray;
            lbTime.Location = new Point(250, 4);
            lbTime.Name = "lbTime";
            lbTime.Size = new Size(106, 20);
            lbTime.TextAlign = ContentAlignment.TopRight;
            // 
            // lbChange
            // 
            lbChange.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lbChange.AutoEllipsis = true;
            lbChange.Font = new Font("Microsoft Sans Serif", 9.75F);
            lbChange.ForeColor = Color.FromArgb(50, 50, 50);
            lbChange.Location = new Point(70, 26);
            lbChange.Name = "lbChange";
            lbChange.Size = new Size(286, 40);
            // 
            // ItemFeed
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            Controls.Add(pbPicture);
            Controls.Add(lbName);
            Controls.Add(lbTime);
            Controls.Add(lbChange);
            Margin = new Padding(3, 3, 3, 0);
            Name = "ItemFeed";
            Size = new Size(360, 68);
            ResumeLayout(false);
        }

        public ItemFeed()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A picture change shows the picture it brought; a status change shows the new status.
        /// </summary>
        public Feed dataFeed
        {
            get { return m_feed; }
            set
            {
                m_feed = value;
                var contact = value.Contact;
                // The picture carried by the feed wins over the contact's current one. Without
                // either, a server POS contact gets its own default.
                var dp = value.DP ?? contact.DP;
                pbPicture.Image = dp != null ? dp.Image : contact.IsServerPOS ? ImageUtil.DPDefaultServer : ImageUtil.DPDefault;
                lbName.Text = contact.Name;
                // Every type other than a picture change is shown as a status change.
                lbChange.Text = value.Type == Notification.USER_UPDATE_DP ? "Mengganti gambar profil" : "Mengubah status: " + value.Status;
                lbTime.Text = Util.LocalFormatDate(value.Time);
            }
        }

        /// <summary>
        /// The item and each of its children raise the same click.
        /// </summary>
        public void Setup(EventHandler click)
        {
            // Only the children present now are wired. Controls added after this call raise no
            // click.
            Click += click;
            foreach (Control c in Controls)
                c.Click += click;
        }

        /// <summary>
        /// The row follows the width of the list it is in, less room for its scroll bar.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            // Unhook the old parent first, or it would keep resizing, and keep alive, a row it no
            // longer holds.
            if (m_host != null)
                m_host.Resize -= m_host_Resize;
            m_host = Parent;
            if (m_host != null)
            {
                m_host.Resize += m_host_Resize;
                // Attaching raises no Resize, so size the row once now.
                m_host_Resize(m_host, e);
            }
            base.OnParentChanged(e);
        }

        void m_host_Resize(object sender, EventArgs e)
        {
            // With a 400 px client width, a 3 + 3 margin and a 17 px scroll bar, this gives 374;
            // it never goes below 200.
            Width = Math.Max(m_host.ClientSize.Width - Margin.Horizontal - SystemInformation.VerticalScrollBarWidth, 200);
        }
    }
}
