/*
 * Shows a checked bill as HTML under a header with Back and Pay buttons. SetContent stores the
 * inquiry and its HTML. Pay sends that stored inquiry's fields to the hosting TrxForm's SubmitTrx
 * and then removes the control. SetContent must come before Pay can be pressed, because m_inq is
 * read without a check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI.Connector;

namespace welsalor
{
    /// <summary>
    /// A checked bill over the payment tab; paying or going back takes it off the tab, which
    /// TrxForm shows again for the next bill.
    /// </summary>
    public class uc_CheckBill : UserControl, ITheme
    {
        private System.ComponentModel.IContainer components;
        private Panel pnlHeader;
        private Button btnBack;
        private Button btnPay;
        private uc_Html htmlBill;
        /// <summary>
        /// Set by SetContent; its fields become the SubmitTrx arguments in btnPay_Click.
        /// </summary>
        private InqData m_inq;

        public uc_CheckBill()
        {
            InitializeComponent();
            // The header colour is read once here; a later theme change needs another
            // NotifyThemeChanges call.
            NotifyThemeChanges();
        }

        public void NotifyThemeChanges()
        {
            pnlHeader.BackColor = ChatAPI.DataStorage.Setting.Themes;
        }

        public void SetContent(InqData inq, string content)
        {
            m_inq = inq;
            htmlBill.DocumentText = content;
        }

        private void btnPay_Click(object sender, EventArgs e)
        {
            // When the control is not inside a TrxForm, Pay neither submits nor removes the
            // control.
            if (FindForm() is TrxForm form)
            {
                form.SubmitTrx(m_inq.Product, m_inq.Period, m_inq.Destination, m_inq.HpCustomer, m_inq.TrxId);
                // Removal comes only after SubmitTrx returns.
                GoBack();
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            GoBack();
        }

        private void GoBack()
        {
            // Parent is null once the control is removed, so a second call does nothing; removing
            // a control does not dispose it.
            if (Parent != null)
                Parent.Controls.Remove(this);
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
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnPay = new System.Windows.Forms.Button();
            this.htmlBill = new welsalor.uc_Html();
            this.pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.btnBack);
            this.pnlHeader.Controls.Add(this.btnPay);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlHeader.ForeColor = System.Drawing.Color.White;
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(430, 37);
            this.pnlHeader.TabIndex = 0;
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.Color.SteelBlue;
            this.btnBack.FlatAppearance.BorderSize = 0;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Image = global::welsalor.Properties.Resources.ic_back;
            this.btnBack.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnBack.Location = new System.Drawing.Point(10, 2);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(110, 33);
            this.btnBack.TabIndex = 0;
            this.btnBack.Text = "Kembali";
            this.btnBack.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnPay
            // 
            this.btnPay.BackColor = System.Drawing.Color.SteelBlue;
            this.btnPay.FlatAppearance.BorderSize = 0;
            this.btnPay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPay.Location = new System.Drawing.Point(130, 2);
            this.btnPay.Name = "btnPay";
            this.btnPay.Size = new System.Drawing.Size(110, 33);
            this.btnPay.TabIndex = 1;
            this.btnPay.Text = "Bayar";
            this.btnPay.UseVisualStyleBackColor = false;
            this.btnPay.Click += new System.EventHandler(this.btnPay_Click);
            // 
            // htmlBill
            // 
            this.htmlBill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlBill.Name = "htmlBill";
            this.htmlBill.TabIndex = 1;
            // 
            // uc_CheckBill
            // 
            this.Controls.Add(this.htmlBill);
            this.Controls.Add(this.pnlHeader);
            this.Name = "uc_CheckBill";
            this.Size = new System.Drawing.Size(430, 400);
            this.pnlHeader.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
