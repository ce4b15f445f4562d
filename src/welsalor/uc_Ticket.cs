/*
 * Shows one vendor button whose label is taken from the first ticket type. A click opens a
 * uc_TicketBRIMENIX that fills the control, and m_brimenix holds it until it is disposed. The
 * Disposed handler then clears the field, so the next click creates a fresh session. SetBook
 * passes results to the open session and does nothing when none is open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI.Connector;

namespace welsalor
{
    /// <summary>
    /// The ticket vendors; a chosen vendor's session covers the list until it is disposed.
    /// </summary>
    public class uc_Ticket : UserControl
    {
        private uc_TicketBRIMENIX m_brimenix;
        private Button btnBrimenix;

        public uc_Ticket()
        {
            InitializeComponent();
            btnBrimenix.Text = TypeProduct.Ticket[0].Name;
        }

        public void SetBook(BookResult result)
        {
            if (m_brimenix != null)
                m_brimenix.SetBook(result);
        }

        public void TerminateSessionBRIMENIX()
        {
            if (m_brimenix != null)
                m_brimenix.Dispose();
        }

        private void btnBrimenix_Click(object sender, EventArgs e)
        {
            // A click while a session is open is ignored, so only one session exists at a time.
            if (m_brimenix != null)
                return;

            m_brimenix = new uc_TicketBRIMENIX
            {
                Dock = DockStyle.Fill
            };
            // The schedule screen's back button disposes the session, which also removes it
            // from here.
            m_brimenix.Disposed += delegate { m_brimenix = null; };
            Controls.Add(m_brimenix);
            // The button was added first, so without this it would draw over the session.
            m_brimenix.BringToFront();
        }

        private void InitializeComponent()
        {
            this.btnBrimenix = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnBrimenix
            // 
            this.btnBrimenix.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBrimenix.Font = new System.Drawing.Font("Segoe UI", 10.2F);
            this.btnBrimenix.Image = welsalor.Properties.Resources.ic_brimenix;
            this.btnBrimenix.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnBrimenix.Location = new System.Drawing.Point(12, 12);
            this.btnBrimenix.Name = "btnBrimenix";
            this.btnBrimenix.Size = new System.Drawing.Size(160, 70);
            this.btnBrimenix.TabIndex = 0;
            this.btnBrimenix.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnBrimenix.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnBrimenix.Click += new System.EventHandler(this.btnBrimenix_Click);
            // 
            // uc_Ticket
            // 
            this.Controls.Add(this.btnBrimenix);
            this.Name = "uc_Ticket";
            this.Size = new System.Drawing.Size(600, 400);
            this.ResumeLayout(false);
        }
    }
}
