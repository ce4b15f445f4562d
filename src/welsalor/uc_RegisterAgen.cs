/*
 * Checks that all four fields are filled, asks for the PIN in a TrxPinForm, and sends the trimmed
 * fields with that PIN through the hosting TrxForm's contact. It then tells the user the
 * registration was sent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// Registers a downline; the POS server answers with a chat message, not a POS reply.
    /// </summary>
    public class uc_RegisterAgen : UserControl
    {
        private Label lblName;
        private TextBox tbName;
        private Label lblHp;
        private TextBox tbHp;
        private Label lblAddress;
        private TextBox tbAddress;
        private Label lblPostalCode;
        private TextBox tbPostalCode;
        private Button btnSend;

        public uc_RegisterAgen()
        {
            InitializeComponent();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // Each box is checked in screen order; the first empty one is named.
            Label[] labels = { lblName, lblHp, lblAddress, lblPostalCode };
            // labels[i] names boxes[i] in the error text.
            TextBox[] boxes = { tbName, tbHp, tbAddress, tbPostalCode };
            for (int i = 0; i < boxes.Length; i++)
            {
                // A box holding only spaces counts as empty; a blank name gives "Nama belum
                // diisi".
                if (boxes[i].Text.Trim().Length == 0)
                {
                    Popup.Error(labels[i].Text + " belum diisi");
                    return;
                }
            }

            // Outside a TrxForm, valid input is dropped without a message.
            TrxForm form = FindForm() as TrxForm;
            if (form == null)
                return;

            using (TrxPinForm p = new TrxPinForm())
            {
                if (p.ShowDialog(form) == DialogResult.OK)
                {
                    form.ContactServer.RegisterDownline(tbName.Text.Trim(), tbHp.Text.Trim(), tbAddress.Text.Trim(), tbPostalCode.Text.Trim(), p.Password);
                    // The message appears as soon as the call returns; no progress overlay is
                    // shown here.
                    Popup.Info("Pendaftaran " + tbName.Text.Trim() + " telah dikirim, jawaban akan masuk melalui Chat");
                }
            }
        }

        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.lblHp = new System.Windows.Forms.Label();
            this.tbHp = new System.Windows.Forms.TextBox();
            this.lblAddress = new System.Windows.Forms.Label();
            this.tbAddress = new System.Windows.Forms.TextBox();
            this.lblPostalCode = new System.Windows.Forms.Label();
            this.tbPostalCode = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(20, 23);
            this.lblName.Name = "lblName";
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Nama";
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(160, 20);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(240, 26);
            this.tbName.TabIndex = 1;
            // 
            // lblHp
            // 
            this.lblHp.AutoSize = true;
            this.lblHp.Location = new System.Drawing.Point(20, 63);
            this.lblHp.Name = "lblHp";
            this.lblHp.TabIndex = 2;
            this.lblHp.Text = "No HP";
            // 
            // tbHp
            // 
            this.tbHp.Location = new System.Drawing.Point(160, 60);
            this.tbHp.Name = "tbHp";
            this.tbHp.Size = new System.Drawing.Size(240, 26);
            this.tbHp.TabIndex = 3;
            // 
            // lblAddress
            // 
            this.lblAddress.AutoSize = true;
            this.lblAddress.Location = new System.Drawing.Point(20, 103);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.TabIndex = 4;
            this.lblAddress.Text = "Alamat";
            // 
            // tbAddress
            // 
            this.tbAddress.Location = new System.Drawing.Point(160, 100);
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Size = new System.Drawing.Size(240, 26);
            this.tbAddress.TabIndex = 5;
            // 
            // lblPostalCode
            // 
            this.lblPostalCode.AutoSize = true;
            this.lblPostalCode.Location = new System.Drawing.Point(20, 143);
            this.lblPostalCode.Name = "lblPostalCode";
            this.lblPostalCode.TabIndex = 6;
            this.lblPostalCode.Text = "Kode Pos";
            // 
            // tbPostalCode
            // 
            this.tbPostalCode.Location = new System.Drawing.Point(160, 140);
            this.tbPostalCode.Name = "tbPostalCode";
            this.tbPostalCode.Size = new System.Drawing.Size(120, 26);
            this.tbPostalCode.TabIndex = 7;
            // 
            // btnSend
            // 
            this.btnSend.BackColor = System.Drawing.Color.Silver;
            this.btnSend.FlatAppearance.BorderSize = 0;
            this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSend.Location = new System.Drawing.Point(160, 185);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(140, 37);
            this.btnSend.TabIndex = 8;
            this.btnSend.Text = "Daftar";
            this.btnSend.UseVisualStyleBackColor = false;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // uc_RegisterAgen
            // 
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.lblHp);
            this.Controls.Add(this.lblAddress);
            this.Controls.Add(this.tbHp);
            this.Controls.Add(this.tbAddress);
            this.Controls.Add(this.lblPostalCode);
            this.Controls.Add(this.tbPostalCode);
            this.Controls.Add(this.btnSend);
            this.Font = new System.Drawing.Font("Arial", 12F);
            this.Name = "uc_RegisterAgen";
            this.Size = new System.Drawing.Size(430, 240);
            this.Text = "Daftar Agen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
