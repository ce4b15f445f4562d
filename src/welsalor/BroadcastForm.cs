/*
 * Shows a dialog where the user checks contacts, types a message and may attach one image, then
 * sends the message to every checked contact through DataStorage.Broadcast. The constructor binds
 * a contact-to-name dictionary to the list, so each checked item carries its Contact as the Key.
 * The att field is shared by the attach, remove and send handlers. After sending, the open chat
 * window is refreshed, and the form closes in every case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ChatAPI;
using System.Windows.Forms;
using System.Drawing;

namespace welsalor
{
    public class BroadcastForm : Form
    {
        /// <summary>
        /// Compressed image picked in pAttach_Click; null means no attachment.
        /// </summary>
        private Attachment att;
        private Dictionary<Contact, string> dicContact;
        private IContainer components;
        private Label label1;
        private TextBox txtPesanBroadcast;
        private Button btnKirim;
        private CheckedListBox ListContact;
        private CheckBox cPilih;
        private PictureBox pAttach;
        private Panel pnlAttachment;
        private PictureBox pClose;
        private Label lblAttachment;
        private Label label2;
        private Panel panel2;

        public BroadcastForm()
        {
            InitializeComponent();
            this.Icon = ImageUtil.DefaultIcon;
            this.label2.BackColor = DataStorage.Setting.Themes;
            this.dicContact = new Dictionary<Contact, string>();

            // Contacts are dictionary keys, so a duplicate Contact would make Add throw
            // ArgumentException.
            foreach (Contact c in DataStorage.GetSortedContacts())
            {
                this.dicContact.Add(c, c.Name);
            }

            // The bound items are KeyValuePairs: "Value" shows the name, and the send handler
            // reads Key back as the Contact.
            this.ListContact.DataSource = new BindingSource(this.dicContact, null);
            this.ListContact.DisplayMember = "Value";
            this.ListContact.ValueMember = "Key";

            this.pnlAttachment.Visible = false;
        }

        private void btnKirim_Click(object sender, EventArgs e)
        {
            string text = this.txtPesanBroadcast.Text.Trim();

            // Whitespace-only text counts as empty after Trim, so an attachment alone still sends.
            if (text.Length > 0 || this.att != null)
            {
                CheckedListBox.CheckedItemCollection items = this.ListContact.CheckedItems;

                if (items.Count > 0)
                {
                    List<Contact> targets = new List<Contact>();

                    // This cast relies on the dictionary binding set in the constructor.
                    foreach (KeyValuePair<Contact, string> contact in items)
                    {
                        targets.Add(contact.Key);
                    }

                    DataStorage.Broadcast(text, this.att, targets);
                    TabChat tabChat = TabChat.Instance;

                    // The refresh is skipped when TabChat.Instance is null or disposed.
                    if (tabChat != null && !tabChat.IsDisposed)
                    {
                        if (tabChat.ActiveTabChat != null)
                        {
                            tabChat.ActiveTabChat.PrepareConversation();
                        }

                        tabChat.RefreshListChat();
                    }
                }
            }

            // With no text, attachment or checked contact, this just dismisses the dialog unsent.
            this.Close();
        }

        private void cPilih_CheckedChanged(object sender, EventArgs e)
        {
            // Clearing the master checkbox unchecks all items too.
            for (int i = 0; i < this.ListContact.Items.Count; i++)
            {
                this.ListContact.SetItemChecked(i, this.cPilih.Checked);
            }
        }

        private void ListContact_SelectedIndexChanged(object sender, EventArgs e)
        {
            int i = this.ListContact.SelectedIndex;

            if (i >= 0)
            {
                // Selecting a row flips its check, so one click toggles a contact.
                this.ListContact.SetItemChecked(i, this.ListContact.GetItemCheckState(i) != CheckState.Checked);
            }
        }

        private void pAttach_Click(object sender, EventArgs e)
        {
            Bitmap bmp = ImageUtil.BrowseImage();

            if (bmp != null)
            {
                // The label reports the original size, e.g. "Gambar ukuran 1920 x 1080", before
                // compression.
                this.lblAttachment.Text = "Gambar ukuran " + bmp.Width + " x " + bmp.Height;
                // Only the compressed data is kept, so the source bitmap is disposed right after.
                this.att = new Attachment(".jpg", ImageUtil.Compress(bmp, 1024));
                bmp.Dispose();
                this.pnlAttachment.Visible = true;
            }
        }

        private void pClose_Click(object sender, EventArgs e)
        {
            this.att = null;
            this.pnlAttachment.Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The constructor runs this first, so its later theme color and data binding override
        /// these defaults.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtPesanBroadcast = new TextBox();
            this.btnKirim = new Button();
            this.ListContact = new CheckedListBox();
            this.cPilih = new CheckBox();
            this.pnlAttachment = new Panel();
            this.pClose = new PictureBox();
            this.lblAttachment = new Label();
            this.pAttach = new PictureBox();
            this.label2 = new Label();
            this.panel2 = new Panel();
            this.pnlAttachment.SuspendLayout();
            ((ISupportInitialize)this.pClose).BeginInit();
            ((ISupportInitialize)this.pAttach).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();

            this.label1.AutoSize = true;
            this.label1.Location = new Point(4, 6);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(81, 19);
            this.label1.TabIndex = 0;
            this.label1.Text = "Pilih Kontak";

            this.txtPesanBroadcast.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtPesanBroadcast.Location = new Point(4, 203);
            this.txtPesanBroadcast.Margin = new Padding(4);
            this.txtPesanBroadcast.Multiline = true;
            this.txtPesanBroadcast.Name = "txtPesanBroadcast";
            this.txtPesanBroadcast.ScrollBars = ScrollBars.Vertical;
            this.txtPesanBroadcast.Size = new Size(392, 114);
            this.txtPesanBroadcast.TabIndex = 4;

            this.btnKirim.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnKirim.BackColor = Color.DarkBlue;
            this.btnKirim.FlatAppearance.BorderSize = 0;
            this.btnKirim.FlatStyle = FlatStyle.Flat;
            this.btnKirim.Font = new Font("Arial", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnKirim.ForeColor = Color.White;
            this.btnKirim.Location = new Point(124, 361);
            this.btnKirim.Name = "btnKirim";
            this.btnKirim.Size = new Size(147, 36);
            this.btnKirim.TabIndex = 5;
            this.btnKirim.Text = "Kirim";
            this.btnKirim.UseVisualStyleBackColor = false;
            this.btnKirim.Click += new EventHandler(this.btnKirim_Click);

            this.ListContact.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ListContact.Font = new Font("Segoe UI Emoji", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ListContact.FormattingEnabled = true;
            this.ListContact.Location = new Point(4, 33);
            this.ListContact.Margin = new Padding(0);
            this.ListContact.Name = "ListContact";
            this.ListContact.Size = new Size(392, 166);
            this.ListContact.TabIndex = 7;
            this.ListContact.SelectedIndexChanged += new EventHandler(this.ListContact_SelectedIndexChanged);

            this.cPilih.AutoSize = true;
            this.cPilih.Location = new Point(144, 6);
            this.cPilih.Margin = new Padding(4);
            this.cPilih.Name = "cPilih";
            this.cPilih.Size = new Size(98, 23);
            this.cPilih.TabIndex = 8;
            this.cPilih.Text = "Pilih Semua";
            this.cPilih.UseVisualStyleBackColor = true;
            this.cPilih.CheckedChanged += new EventHandler(this.cPilih_CheckedChanged);

            this.pnlAttachment.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlAttachment.BackColor = Color.Transparent;
            this.pnlAttachment.Controls.Add(this.pClose);
            this.pnlAttachment.Controls.Add(this.lblAttachment);
            this.pnlAttachment.Location = new Point(41, 323);
            this.pnlAttachment.Margin = new Padding(4);
            this.pnlAttachment.Name = "pnlAttachment";
            this.pnlAttachment.Size = new Size(355, 31);
            this.pnlAttachment.TabIndex = 10;

            this.pClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.pClose.Image = welsalor.Properties.Resources.cross;
            this.pClose.Location = new Point(317, 3);
            this.pClose.Margin = new Padding(4);
            this.pClose.Name = "pClose";
            this.pClose.Size = new Size(27, 25);
            this.pClose.SizeMode = PictureBoxSizeMode.Zoom;
            this.pClose.TabIndex = 11;
            this.pClose.TabStop = false;
            this.pClose.Click += new EventHandler(this.pClose_Click);

            this.lblAttachment.AutoSize = true;
            this.lblAttachment.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblAttachment.ForeColor = Color.Blue;
            this.lblAttachment.Location = new Point(6, 7);
            this.lblAttachment.Margin = new Padding(4, 0, 4, 0);
            this.lblAttachment.Name = "lblAttachment";
            this.lblAttachment.Size = new Size(82, 15);
            this.lblAttachment.TabIndex = 10;
            this.lblAttachment.Text = "<attachment>";

            this.pAttach.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.pAttach.Image = welsalor.Properties.Resources.attach;
            this.pAttach.Location = new Point(11, 325);
            this.pAttach.Margin = new Padding(4);
            this.pAttach.Name = "pAttach";
            this.pAttach.Size = new Size(28, 28);
            this.pAttach.SizeMode = PictureBoxSizeMode.Zoom;
            this.pAttach.TabIndex = 9;
            this.pAttach.TabStop = false;
            this.pAttach.Click += new EventHandler(this.pAttach_Click);

            this.label2.BackColor = Color.DarkBlue;
            this.label2.Dock = DockStyle.Top;
            this.label2.Font = new Font("Segoe UI Emoji", 18f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label2.ForeColor = Color.White;
            this.label2.Location = new Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(403, 56);
            this.label2.TabIndex = 0;
            this.label2.Text = "PESAN BROADCAST";
            this.label2.TextAlign = ContentAlignment.MiddleCenter;

            this.panel2.Controls.Add(this.txtPesanBroadcast);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.ListContact);
            this.panel2.Controls.Add(this.cPilih);
            this.panel2.Controls.Add(this.btnKirim);
            this.panel2.Controls.Add(this.pAttach);
            this.panel2.Controls.Add(this.pnlAttachment);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(0, 56);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(403, 411);
            this.panel2.TabIndex = 12;

            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(403, 467);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label2);
            this.Font = new Font("Segoe UI Emoji", 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BroadcastForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Broadcast";
            this.pnlAttachment.ResumeLayout(false);
            this.pnlAttachment.PerformLayout();
            ((ISupportInitialize)this.pClose).EndInit();
            ((ISupportInitialize)this.pAttach).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
