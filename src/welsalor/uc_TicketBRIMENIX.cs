/*
 * Hosts the schedule search for ticket booking and handles the booking results that reach it. A
 * type-1 result goes to the schedule control, and the booking control it returns is kept. A type-2
 * result either opens an order-details overlay across the owning TrxForm or shows the data as
 * HTML. Disposing that overlay also disposes the stored booking control. Results of any other type
 * are ignored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI.Connector;

namespace welsalor
{
    public class uc_TicketBRIMENIX : UserControl
    {
        private System.ComponentModel.IContainer components;
        private welsalor.BRIMENIX.uc_GetSchedule m_getSchedule;
        private welsalor.BRIMENIX.uc_Book m_book;

        public uc_TicketBRIMENIX()
        {
            InitializeComponent();

            m_getSchedule = new BRIMENIX.uc_GetSchedule();
            Controls.Add(m_getSchedule);
        }

        public void SetBook(BookResult result)
        {
            switch (result.BookType)
            {
                case 1:
                    {
                        if (m_getSchedule != null && !m_getSchedule.IsDisposed)
                            m_book = m_getSchedule.SetBook(result);
                        break;
                    }
                case 2:
                    {
                        // Example: Data "ABC####XYZ" gives index 3, an itinerary of "ABC" and a
                        // remainder of "XYZ", read from index 7. A marker at position 0 or no
                        // marker at all sends the whole of Data to an HtmlForm instead.
                        int index = result.Data.IndexOf("####");
                        if (index > 0)
                        {
                            // The overlay is added to the form itself so it covers every tab. If
                            // the control is not inside a TrxForm, nothing is shown.
                            if (FindForm() is TrxForm form)
                            {
                                string itin = result.Data.Substring(0, index);
                                BRIMENIX.uc_BookResult orderDetails = new BRIMENIX.uc_BookResult
                                {
                                    Dock = DockStyle.Fill
                                };
                                orderDetails.Disposed += BookResultDisposed;

                                form.Controls.Add(orderDetails);
                                orderDetails.BringToFront();
                                orderDetails.SetContent(result.TrxId, itin, result.Data.Substring(index + 4));
                            }
                        }
                        else
                            HtmlForm.Create(result.Data);
                        break;
                    }
            }
        }

        /// <summary>
        /// Called when the order-details overlay is disposed; it disposes the booking control saved
        /// from the last type-1 result, unless that control is already gone.
        /// </summary>
        void BookResultDisposed(object sender, EventArgs e)
        {
            if (m_book != null && !m_book.IsDisposed)
            {
                m_book.Dispose();
            }
        }

        /// <summary>
        /// Keeps the schedule control centred horizontally at the top. For example, a width of 429
        /// and a schedule width of 300 place it at x = 64.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (m_getSchedule != null && !m_getSchedule.IsDisposed)
                m_getSchedule.Location = new Point((Width - m_getSchedule.Width) / 2, 0);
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
            this.SuspendLayout();
            // 
            // uc_TicketBRIMENIX
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "uc_TicketBRIMENIX";
            this.Size = new System.Drawing.Size(429, 275);
            this.ResumeLayout(false);
        }
    }
}
