/*
 * Checks the target first, then the amount, stopping at the first empty one with its own error
 * popup. It then asks for the PIN. Only when the dialog returns OK does it show the host TrxForm's
 * progress and send the target, amount and PIN through its ContactServer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// Transfers deposit to another agent, e.g. a downline chosen in the Info tab.
    /// </summary>
    public class uc_TransferDeposit : UserControl
    {
        private Label lblTarget;
        private TextBox tbTarget;
        private Label lblAmount;
        private TextBox tbAmount;
        private Button btnSend;

        public uc_TransferDeposit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets other code fill in the target before sending; the getter returns the raw text,
        /// while the click trims it.
        /// </summary>
        public string Target
        {
            get { return tbTarget.Text; }
            set { tbTarget.Text = value; }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // Input of only whitespace trims to empty and is refused like an empty field.
            string target = tbTarget.Text.Trim();
            if (target.Length == 0)
            {
                Popup.Error("Tujuan belum diisi");
                return;
            }

            string amount = tbAmount.Text.Trim();
            if (amount.Length == 0)
            {
                Popup.Error("Nominal belum diisi");
                return;
            }

            TrxForm form = FindForm() as TrxForm;
            if (form == null)
                return;

            // The using block disposes the PIN form after the dialog closes, whether or not it
            // returned OK.
            using (TrxPinForm p = new TrxPinForm())
            {
                if (p.ShowDialog(form) == DialogResult.OK)
                {
                    form.ShowProgress(null, 18000, null);
                    form.ContactServer.TransferDep(target, amount, p.Password);
                }
            }
        }

        private void InitializeComponent()
        {
            this.lblTarget = new System.Windows.Forms.Label();
            this.tbTarget = new System.Windows.Forms.TextBox();
            this.lblAmount = new System.Windows.Forms.Label();
            this.tbAmount = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTarget
            // 
            this.lblTarget.AutoSize = true;
            this.lblTarget.Location = new System.Drawing.Point(20, 23);
            this.lblTarget.Name = "lblTarget";
            this.lblTarget.TabIndex = 0;
            this.lblTarget.Text = "ID Agen Tujuan";
            // 
            // tbTarget
            // 
            this.tbTarget.Location = new System.Drawing.Point(160, 20);
            this.tbTarget.Name = "tbTarget";
            this.tbTarget.Size = new System.Drawing.Size(220, 26);
            this.tbTarget.TabIndex = 1;
            // 
            // lblAmount
            // 
            this.lblAmount.AutoSize = true;
            this.lblAmount.Location = new System.Drawing.Point(20, 63);
            this.lblAmount.Name = "lblAmount";
            this.lblAmount.TabIndex = 2;
            this.lblAmount.Text = "Nominal";
            // 
            // tbAmount
            // 
            this.tbAmount.Location = new System.Drawing.Point(160, 60);
            this.tbAmount.Name = "tbAmount";
            this.tbAmount.Size = new System.Drawing.Size(220, 26);
            this.tbAmount.TabIndex = 3;
            // 
            // btnSend
            // 
            this.btnSend.BackColor = System.Drawing.Color.Silver;
            this.btnSend.FlatAppearance.BorderSize = 0;
            this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSend.Location = new System.Drawing.Point(160, 105);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(140, 37);
            this.btnSend.TabIndex = 4;
            this.btnSend.Text = "Transfer";
            this.btnSend.UseVisualStyleBackColor = false;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // uc_TransferDeposit
            // 
            this.Controls.Add(this.lblTarget);
            this.Controls.Add(this.tbTarget);
            this.Controls.Add(this.lblAmount);
            this.Controls.Add(this.tbAmount);
            this.Controls.Add(this.btnSend);
            this.Font = new System.Drawing.Font("Arial", 12F);
            this.Name = "uc_TransferDeposit";
            this.Size = new System.Drawing.Size(430, 170);
            this.Text = "Transfer Deposit";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
