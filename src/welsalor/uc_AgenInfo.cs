/*
 * Shows the POS server's contact in a theme-coloured header, then the agent's details and message,
 * then a list of downlines with their balances. SetServerInfo and SetAgenInfo both store the
 * contact that later requests go through. The first-column text of the selected row is the target
 * for all three buttons. A transfer is passed on to the hosting TrxForm. Activation and
 * deactivation first ask for a PIN and then send the request through the stored contact.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector;

namespace welsalor
{
    /// <summary>
    /// The Info tab: the POS contact, the agent's data and its downlines, which can get a deposit
    /// transfer or be activated and deactivated.
    /// </summary>
    public class uc_AgenInfo : UserControl, ITheme
    {
        private System.ComponentModel.IContainer components;
        private Panel pnlServer;
        private PictureBox picServer;
        private Label lbServerName;
        private Label lbServerStatus;
        private Label lbAgen;
        private Label lbMessage;
        private ListView lvDownline;
        private ColumnHeader colDownline;
        private ColumnHeader colSaldo;
        private Panel pnlDownline;
        private Button btnTransfer;
        private Button btnActivate;
        private Button btnDeactivate;
        /// <summary>
        /// Holds whichever contact SetServerInfo or SetAgenInfo was given last. While it is null,
        /// SetActive does nothing.
        /// </summary>
        private Contact m_contact;

        public uc_AgenInfo()
        {
            InitializeComponent();
            NotifyThemeChanges();
            // No row is selected yet, so the three buttons start disabled.
            UpdateButtons();
        }

        public void NotifyThemeChanges()
        {
            pnlServer.BackColor = DataStorage.Setting.Themes;
        }

        public void SetServerInfo(Contact contact)
        {
            m_contact = contact;
            // A contact without a DP gets the default server picture.
            picServer.Image = contact.DP != null ? contact.DP.Image : ImageUtil.DPDefaultServer;
            lbServerName.Text = contact.Name;
            lbServerStatus.Text = contact.Status;
        }

        public void SetAgenInfo(Contact contact, Agen agen)
        {
            m_contact = contact;
            // The custom format "Rp 0" keeps the prefix as literal text and rounds to a whole
            // number with no thousands separator, so 15000 shows as "Rp 15000".
            lbAgen.Text =
                "Kode : " + agen.Kode + "\r\n" +
                "Nama : " + agen.Nama + "\r\n" +
                "Alamat : " + agen.Alamat + "\r\n" +
                "ID : " + agen.ID + "\r\n" +
                "Saldo : " + agen.Saldo.ToString("Rp 0") + "\r\n" +
                "Stok : " + agen.Stok + "\r\n" +
                "Status : " + (agen.Aktif ? "Aktif" : "Tidak Aktif");
            lbMessage.Text = agen.AdditionalMessage;

            // BeginUpdate and EndUpdate keep the list from repainting once per row. Each row pairs
            // DownlineInfo[i] with DownlineSaldo[i], so DownlineSaldo needs at least as many
            // entries as DownlineInfo.
            lvDownline.BeginUpdate();
            lvDownline.Items.Clear();
            for (int i = 0; i < agen.DownlineInfo.Length; i++)
                lvDownline.Items.Add(new ListViewItem(new string[] { agen.DownlineInfo[i], agen.DownlineSaldo[i] }));
            lvDownline.EndUpdate();
            // Clearing the list drops any selection, so the buttons are disabled again until a row
            // is picked.
            UpdateButtons();
        }

        /// <summary>
        /// The downline's info text is its target for the transfer and the activation.
        /// </summary>
        private string SelectedDownline
        {
            // MultiSelect is off, so at most one item is selected, and null means none is.
            get { return lvDownline.SelectedItems.Count > 0 ? lvDownline.SelectedItems[0].Text : null; }
        }

        private void UpdateButtons()
        {
            btnTransfer.Enabled = btnActivate.Enabled = btnDeactivate.Enabled = SelectedDownline != null;
        }

        private void lvDownline_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void btnTransfer_Click(object sender, EventArgs e)
        {
            // Nothing happens when this control isn't hosted inside a TrxForm.
            if (SelectedDownline != null && FindForm() is TrxForm form)
                form.ShowTransferDeposit(SelectedDownline);
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            SetActive(true);
        }

        private void btnDeactivate_Click(object sender, EventArgs e)
        {
            SetActive(false);
        }

        /// <summary>
        /// The POS server answers an activation with a chat, not a POS reply.
        /// </summary>
        private void SetActive(bool active)
        {
            string target = SelectedDownline;
            if (target == null || m_contact == null)
                return;

            using (TrxPinForm p = new TrxPinForm())
            {
                // TrxPinForm returns OK only with a non-empty PIN, so Password is never empty
                // below.
                if (p.ShowDialog(FindForm()) != DialogResult.OK)
                    return;

                // The request is only sent from here. The popup that follows confirms the sending,
                // not the result.
                m_contact.SetActive(target, active, p.Password);
                Popup.Info("Permintaan " + (active ? "aktivasi" : "nonaktivasi") + " " + target + " telah dikirim, jawaban akan masuk melalui Chat");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlServer = new System.Windows.Forms.Panel();
            this.picServer = new System.Windows.Forms.PictureBox();
            this.lbServerName = new System.Windows.Forms.Label();
            this.lbServerStatus = new System.Windows.Forms.Label();
            this.lbAgen = new System.Windows.Forms.Label();
            this.lbMessage = new System.Windows.Forms.Label();
            this.lvDownline = new System.Windows.Forms.ListView();
            this.colDownline = new System.Windows.Forms.ColumnHeader();
            this.colSaldo = new System.Windows.Forms.ColumnHeader();
            this.pnlDownline = new System.Windows.Forms.Panel();
            this.btnTransfer = new System.Windows.Forms.Button();
            this.btnActivate = new System.Windows.Forms.Button();
            this.btnDeactivate = new System.Windows.Forms.Button();
            this.pnlServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picServer)).BeginInit();
            this.pnlDownline.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlServer
            // 
            this.pnlServer.Controls.Add(this.picServer);
            this.pnlServer.Controls.Add(this.lbServerName);
            this.pnlServer.Controls.Add(this.lbServerStatus);
            this.pnlServer.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlServer.ForeColor = System.Drawing.Color.White;
            this.pnlServer.Name = "pnlServer";
            this.pnlServer.Size = new System.Drawing.Size(740, 80);
            this.pnlServer.TabIndex = 0;
            // 
            // picServer
            // 
            this.picServer.Location = new System.Drawing.Point(10, 8);
            this.picServer.Name = "picServer";
            this.picServer.Size = new System.Drawing.Size(64, 64);
            this.picServer.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picServer.TabIndex = 0;
            this.picServer.TabStop = false;
            // 
            // lbServerName
            // 
            this.lbServerName.AutoSize = true;
            this.lbServerName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbServerName.Location = new System.Drawing.Point(84, 14);
            this.lbServerName.Name = "lbServerName";
            this.lbServerName.TabIndex = 1;
            // 
            // lbServerStatus
            // 
            this.lbServerStatus.AutoSize = true;
            this.lbServerStatus.Location = new System.Drawing.Point(84, 44);
            this.lbServerStatus.Name = "lbServerStatus";
            this.lbServerStatus.TabIndex = 2;
            // 
            // lbAgen
            // 
            this.lbAgen.Location = new System.Drawing.Point(10, 90);
            this.lbAgen.Name = "lbAgen";
            this.lbAgen.Size = new System.Drawing.Size(300, 170);
            this.lbAgen.TabIndex = 1;
            // 
            // lbMessage
            // 
            this.lbMessage.ForeColor = System.Drawing.Color.DarkRed;
            this.lbMessage.Location = new System.Drawing.Point(10, 265);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(300, 120);
            this.lbMessage.TabIndex = 2;
            // 
            // lvDownline
            // 
            this.lvDownline.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvDownline.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDownline,
            this.colSaldo});
            this.lvDownline.FullRowSelect = true;
            this.lvDownline.HideSelection = false;
            this.lvDownline.Location = new System.Drawing.Point(320, 90);
            this.lvDownline.MultiSelect = false;
            this.lvDownline.Name = "lvDownline";
            this.lvDownline.Size = new System.Drawing.Size(410, 310);
            this.lvDownline.TabIndex = 3;
            this.lvDownline.UseCompatibleStateImageBehavior = false;
            this.lvDownline.View = System.Windows.Forms.View.Details;
            this.lvDownline.SelectedIndexChanged += new System.EventHandler(this.lvDownline_SelectedIndexChanged);
            // 
            // colDownline
            // 
            this.colDownline.Text = "Downline";
            this.colDownline.Width = 260;
            // 
            // colSaldo
            // 
            this.colSaldo.Text = "Saldo";
            this.colSaldo.Width = 120;
            // 
            // pnlDownline
            // 
            this.pnlDownline.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDownline.Controls.Add(this.btnTransfer);
            this.pnlDownline.Controls.Add(this.btnActivate);
            this.pnlDownline.Controls.Add(this.btnDeactivate);
            this.pnlDownline.Location = new System.Drawing.Point(320, 406);
            this.pnlDownline.Name = "pnlDownline";
            this.pnlDownline.Size = new System.Drawing.Size(410, 44);
            this.pnlDownline.TabIndex = 4;
            // 
            // btnTransfer
            // 
            this.btnTransfer.Location = new System.Drawing.Point(0, 6);
            this.btnTransfer.Name = "btnTransfer";
            this.btnTransfer.Size = new System.Drawing.Size(150, 32);
            this.btnTransfer.TabIndex = 0;
            this.btnTransfer.Text = "Transfer Deposit";
            this.btnTransfer.Click += new System.EventHandler(this.btnTransfer_Click);
            // 
            // btnActivate
            // 
            this.btnActivate.Location = new System.Drawing.Point(156, 6);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new System.Drawing.Size(120, 32);
            this.btnActivate.TabIndex = 1;
            this.btnActivate.Text = "Aktifkan";
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // btnDeactivate
            // 
            this.btnDeactivate.Location = new System.Drawing.Point(282, 6);
            this.btnDeactivate.Name = "btnDeactivate";
            this.btnDeactivate.Size = new System.Drawing.Size(120, 32);
            this.btnDeactivate.TabIndex = 2;
            this.btnDeactivate.Text = "Nonaktifkan";
            this.btnDeactivate.Click += new System.EventHandler(this.btnDeactivate_Click);
            // 
            // uc_AgenInfo
            // 
            this.Controls.Add(this.lvDownline);
            this.Controls.Add(this.pnlDownline);
            this.Controls.Add(this.lbMessage);
            this.Controls.Add(this.lbAgen);
            this.Controls.Add(this.pnlServer);
            this.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "uc_AgenInfo";
            this.Size = new System.Drawing.Size(740, 460);
            this.pnlServer.ResumeLayout(false);
            this.pnlServer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picServer)).EndInit();
            this.pnlDownline.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
