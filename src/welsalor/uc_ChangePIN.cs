/*
 * Checks that the new PIN was typed and typed the same twice, then asks for the current PIN in a
 * TrxPinForm and sends both through the contact of the TrxForm that hosts this control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// The new PIN is typed twice; the old one is asked by the PIN form.
    /// </summary>
    public class uc_ChangePIN : UserControl
    {
        private Label lblNewPin;
        private TextBox tbNewPin;
        private Label lblConfirm;
        private TextBox tbConfirm;
        private Button btnSend;

        public uc_ChangePIN()
        {
            InitializeComponent();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            string newPin = tbNewPin.Text;
            // Only length is checked, so a PIN of spaces passes.
            if (newPin.Length == 0)
            {
                Popup.Error("PIN baru belum diisi");
                return;
            }
            // Exact, case-sensitive string comparison.
            if (newPin != tbConfirm.Text)
            {
                Popup.Error("Konfirmasi PIN baru tidak sama");
                return;
            }

            // Outside a TrxForm the click does nothing, with no message.
            TrxForm form = FindForm() as TrxForm;
            if (form == null)
                return;

            using (TrxPinForm p = new TrxPinForm())
            {
                if (p.ShowDialog(form) == DialogResult.OK)
                {
                    // The progress overlay goes up before the request is sent.
                    form.ShowProgress(null, 18000, null);
                    form.ContactServer.ChangePin(newPin, p.Password);
                }
            }
        }

        private void InitializeComponent()
        {
            this.lblNewPin = new System.Windows.Forms.Label();
            this.tbNewPin = new System.Windows.Forms.TextBox();
            this.lblConfirm = new System.Windows.Forms.Label();
            this.tbConfirm = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblNewPin
            // 
            this.lblNewPin.AutoSize = true;
            this.lblNewPin.Location = new System.Drawing.Point(20, 23);
            this.lblNewPin.Name = "lblNewPin";
            this.lblNewPin.TabIndex = 0;
            this.lblNewPin.Text = "PIN Baru";
            // 
            // tbNewPin
            // 
            this.tbNewPin.Location = new System.Drawing.Point(180, 20);
            this.tbNewPin.Name = "tbNewPin";
            this.tbNewPin.PasswordChar = '*';
            this.tbNewPin.Size = new System.Drawing.Size(200, 26);
            this.tbNewPin.TabIndex = 1;
            // 
            // lblConfirm
            // 
            this.lblConfirm.AutoSize = true;
            this.lblConfirm.Location = new System.Drawing.Point(20, 63);
            this.lblConfirm.Name = "lblConfirm";
            this.lblConfirm.TabIndex = 2;
            this.lblConfirm.Text = "Ulangi PIN Baru";
            // 
            // tbConfirm
            // 
            this.tbConfirm.Location = new System.Drawing.Point(180, 60);
            this.tbConfirm.Name = "tbConfirm";
            this.tbConfirm.PasswordChar = '*';
            this.tbConfirm.Size = new System.Drawing.Size(200, 26);
            this.tbConfirm.TabIndex = 3;
            // 
            // btnSend
            // 
            this.btnSend.BackColor = System.Drawing.Color.Silver;
            this.btnSend.FlatAppearance.BorderSize = 0;
            this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSend.Location = new System.Drawing.Point(180, 105);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(140, 37);
            this.btnSend.TabIndex = 4;
            this.btnSend.Text = "Ganti PIN";
            this.btnSend.UseVisualStyleBackColor = false;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // uc_ChangePIN
            // 
            this.Controls.Add(this.lblNewPin);
            this.Controls.Add(this.tbNewPin);
            this.Controls.Add(this.lblConfirm);
            this.Controls.Add(this.tbConfirm);
            this.Controls.Add(this.btnSend);
            this.Font = new System.Drawing.Font("Arial", 12F);
            this.Name = "uc_ChangePIN";
            this.Size = new System.Drawing.Size(430, 170);
            this.Text = "Ganti PIN";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
