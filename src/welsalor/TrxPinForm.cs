/*
 * Collects a transaction PIN in a masked box. OK, or Enter through AcceptButton, sets DialogResult
 * to OK, and that closes the modal dialog. Batal or Escape closes it with Cancel. Callers read
 * Password after ShowDialog returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// Asks the transaction PIN; closes with OK only when one was typed.
    /// </summary>
    public class TrxPinForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Label lbPin;
        private TextBox txtPin;
        private Button btnOK;
        private Button btnCancel;

        public TrxPinForm()
        {
            InitializeComponent();
        }

        public string Password
        {
            get { return txtPin.Text; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // An empty PIN shows an error and leaves DialogResult unset, so the dialog stays open
            // for another try.
            if (Password.Length == 0)
            {
                Popup.Error("PIN belum diisi");
                return;
            }
            DialogResult = DialogResult.OK;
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
            this.lbPin = new System.Windows.Forms.Label();
            this.txtPin = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbPin
            // 
            this.lbPin.AutoSize = true;
            this.lbPin.Location = new System.Drawing.Point(12, 15);
            this.lbPin.Name = "lbPin";
            this.lbPin.Size = new System.Drawing.Size(94, 18);
            this.lbPin.TabIndex = 0;
            this.lbPin.Text = "Masukkan PIN";
            // 
            // txtPin
            // 
            this.txtPin.Location = new System.Drawing.Point(15, 40);
            this.txtPin.Name = "txtPin";
            this.txtPin.PasswordChar = '*';
            this.txtPin.Size = new System.Drawing.Size(250, 26);
            this.txtPin.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(64, 80);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(95, 32);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(170, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(95, 32);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Batal";
            // 
            // TrxPinForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(280, 125);
            this.Controls.Add(this.lbPin);
            this.Controls.Add(this.txtPin);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrxPinForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PIN Transaksi";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
