using System;
using System.Drawing;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// Shows one administration item over the ItemSettingCollection; the back button hides it
    /// again.
    /// </summary>
    public class SettingHost : UserControl
    {
        private Control m_content;
        private Panel pnlHeader;
        private Label lblTitle;
        private Button btnBack;

        public SettingHost()
        {
            InitializeComponent();
        }

        public void SetContent(Control control)
        {
            // The old content is removed, not disposed, so it can be shown again with its state.
            if (m_content != null)
                Controls.Remove(m_content);

            m_content = control;
            lblTitle.Text = control.Text;
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            // Front of the z-order docks last, so the header keeps the top.
            control.BringToFront();
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // Only hides. The content stays in place until the next SetContent.
            Visible = false;
        }

        private void InitializeComponent()
        {
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.btnBack = new System.Windows.Forms.Button();
            this.pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Controls.Add(this.btnBack);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(600, 45);
            this.pnlHeader.TabIndex = 0;
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.Color.DarkBlue;
            this.btnBack.FlatAppearance.BorderSize = 0;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
            this.btnBack.ForeColor = System.Drawing.Color.White;
            this.btnBack.Location = new System.Drawing.Point(6, 6);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(123, 33);
            this.btnBack.TabIndex = 0;
            this.btnBack.Text = "<    Kembali";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(145, 13);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.TabIndex = 1;
            // 
            // SettingHost
            // 
            this.Controls.Add(this.pnlHeader);
            this.Name = "SettingHost";
            this.Size = new System.Drawing.Size(600, 400);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
