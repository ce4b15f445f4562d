/*
 * Reads a deposit amount and shows an error popup if it is empty. It then asks for the PIN in a
 * TrxPinForm. Only when that dialog returns OK does it show the host TrxForm's progress and send
 * the amount and PIN through its ContactServer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// Asks the POS server for a deposit ticket of the given amount.
    /// </summary>
    public class uc_TicketDeposit : UserControl
    {
        private Label lblAmount;
        private TextBox tbAmount;
        private Button btnSend;

        public uc_TicketDeposit()
        {
            InitializeComponent();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            string amount = tbAmount.Text.Trim();
            if (amount.Length == 0)
            {
                Popup.Error("Nominal belum diisi");
                return;
            }

            // Outside a TrxForm there is no server to send to, so the click does nothing.
            TrxForm form = FindForm() as TrxForm;
            if (form == null)
                return;

            using (TrxPinForm p = new TrxPinForm())
            {
                if (p.ShowDialog(form) == DialogResult.OK)
                {
                    form.ShowProgress(null, 18000, null);
                    form.ContactServer.RequestTicket(amount, p.Password);
                }
            }
        }

        private void InitializeComponent()
        {
            this.lblAmount = new System.Windows.Forms.Label();
            this.tbAmount = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblAmount
            // 
            this.lblAmount.AutoSize = true;
            this.lblAmount.Location = new System.Drawing.Point(20, 23);
            this.lblAmount.Name = "lblAmount";
            this.lblAmount.TabIndex = 0;
            this.lblAmount.Text = "Nominal";
            // 
            // tbAmount
            // 
            this.tbAmount.Location = new System.Drawing.Point(160, 20);
            this.tbAmount.Name = "tbAmount";
            this.tbAmount.Size = new System.Drawing.Size(220, 26);
            this.tbAmount.TabIndex = 1;
            // 
            // btnSend
            // 
            this.btnSend.BackColor = System.Drawing.Color.Silver;
            this.btnSend.FlatAppearance.BorderSize = 0;
            this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSend.Location = new System.Drawing.Point(160, 65);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(140, 37);
            this.btnSend.TabIndex = 2;
            this.btnSend.Text = "Kirim";
            this.btnSend.UseVisualStyleBackColor = false;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // uc_TicketDeposit
            // 
            this.Controls.Add(this.lblAmount);
            this.Controls.Add(this.tbAmount);
            this.Controls.Add(this.btnSend);
            this.Font = new System.Drawing.Font("Arial", 12F);
            this.Name = "uc_TicketDeposit";
            this.Size = new System.Drawing.Size(430, 130);
            this.Text = "Tiket Deposit";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
