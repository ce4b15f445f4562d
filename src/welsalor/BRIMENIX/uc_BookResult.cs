/*
 * Shows the itinerary and payment text given by SetContent, then pays for the booking through the
 * hosting TrxForm. It submits the first product of the first provider of the first ticket type,
 * passing the trx id both as the field and as the last argument. Once SubmitTrx accepts, the
 * control is disposed and the BRIMENIX session is ended.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector;

namespace welsalor.BRIMENIX
{
    /// <summary>
    /// Last booking step: the itinerary and the payment details, paid as a BRIMENIX ticket
    /// product under the booking's trx id.
    /// </summary>
    public class uc_BookResult : UserControl
    {
        private long m_trxId;
        private Label lblItinerary;
        private TextBox tbItinerary;
        private Label lblPayment;
        private TextBox tbPayment;
        private Button btnBack;
        private Button btnPay;

        public uc_BookResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This must be called before paying, because the trx id is set only here and otherwise
        /// stays 0.
        /// </summary>
        public void SetContent(long trxId, string itinerary, string payment)
        {
            m_trxId = trxId;
            tbItinerary.Text = itinerary;
            tbPayment.Text = payment;
        }

        private void btnPay_Click(object sender, EventArgs e)
        {
            TrxForm formTrx = FindForm() as TrxForm;
            if (formTrx == null)
                return;

            // Products without a provider are filed under the type's name, so the BRIMENIX type's
            // first provider holds the ticket product.
            var providers = TypeProduct.Ticket[0].ListProvider;
            // An empty provider or product list stops here with a message instead of failing on
            // the index.
            if (providers.Count == 0 || providers[0].ListProduct.Count == 0)
            {
                Popup.Error("Produk tiket belum tersedia, mohon coba lagi kemudian");
                return;
            }

            // A cancelled PIN form leaves the booking on screen, ready to pay again.
            if (!formTrx.SubmitTrx(providers[0].ListProduct[0], null, m_trxId.ToString(), null, m_trxId))
                return;
            // Disposing this also disposes the booking screen behind it.
            Dispose();
            // The session ends only after a submission SubmitTrx accepted, once this control is
            // already disposed.
            formTrx.TerminateSessionBRIMENIX();
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            Dispose();
        }

        private void InitializeComponent()
        {
            this.lblItinerary = new System.Windows.Forms.Label();
            this.tbItinerary = new System.Windows.Forms.TextBox();
            this.lblPayment = new System.Windows.Forms.Label();
            this.tbPayment = new System.Windows.Forms.TextBox();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnPay = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblItinerary
            // 
            this.lblItinerary.AutoSize = true;
            this.lblItinerary.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblItinerary.Location = new System.Drawing.Point(10, 10);
            this.lblItinerary.Name = "lblItinerary";
            this.lblItinerary.TabIndex = 2;
            this.lblItinerary.Text = "Rincian Perjalanan";
            // 
            // tbItinerary
            // 
            this.tbItinerary.Location = new System.Drawing.Point(10, 32);
            this.tbItinerary.Multiline = true;
            this.tbItinerary.Name = "tbItinerary";
            this.tbItinerary.ReadOnly = true;
            this.tbItinerary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbItinerary.Size = new System.Drawing.Size(560, 160);
            this.tbItinerary.TabIndex = 3;
            // 
            // lblPayment
            // 
            this.lblPayment.AutoSize = true;
            this.lblPayment.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblPayment.Location = new System.Drawing.Point(10, 202);
            this.lblPayment.Name = "lblPayment";
            this.lblPayment.TabIndex = 4;
            this.lblPayment.Text = "Rincian Pembayaran";
            // 
            // tbPayment
            // 
            this.tbPayment.Location = new System.Drawing.Point(10, 224);
            this.tbPayment.Multiline = true;
            this.tbPayment.Name = "tbPayment";
            this.tbPayment.ReadOnly = true;
            this.tbPayment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbPayment.Size = new System.Drawing.Size(560, 120);
            this.tbPayment.TabIndex = 5;
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.Color.DarkBlue;
            this.btnBack.FlatAppearance.BorderSize = 0;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
            this.btnBack.ForeColor = System.Drawing.Color.White;
            this.btnBack.Location = new System.Drawing.Point(10, 356);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(123, 33);
            this.btnBack.TabIndex = 1;
            this.btnBack.Text = "<    Kembali";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnPay
            // 
            this.btnPay.BackColor = System.Drawing.Color.DarkBlue;
            this.btnPay.FlatAppearance.BorderSize = 0;
            this.btnPay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPay.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
            this.btnPay.ForeColor = System.Drawing.Color.White;
            this.btnPay.Location = new System.Drawing.Point(146, 356);
            this.btnPay.Name = "btnPay";
            this.btnPay.Size = new System.Drawing.Size(166, 33);
            this.btnPay.TabIndex = 0;
            this.btnPay.Text = "Bayar    >";
            this.btnPay.UseVisualStyleBackColor = false;
            this.btnPay.Click += new System.EventHandler(this.btnPay_Click);
            // 
            // uc_BookResult
            // 
            this.Controls.Add(this.lblItinerary);
            this.Controls.Add(this.tbItinerary);
            this.Controls.Add(this.lblPayment);
            this.Controls.Add(this.tbPayment);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnPay);
            this.Font = new System.Drawing.Font("Arial", 9.75F);
            this.Name = "uc_BookResult";
            this.Size = new System.Drawing.Size(584, 400);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
