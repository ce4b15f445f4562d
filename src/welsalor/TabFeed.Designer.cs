namespace welsalor
{
    partial class TabFeed
    {
        private System.ComponentModel.IContainer components = null;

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
            this.pnlFeed = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // pnlFeed
            // 
            this.pnlFeed.AutoScroll = true;
            this.pnlFeed.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.pnlFeed.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFeed.Location = new System.Drawing.Point(0, 0);
            this.pnlFeed.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.pnlFeed.Name = "pnlFeed";
            this.pnlFeed.Size = new System.Drawing.Size(470, 443);
            this.pnlFeed.TabIndex = 1;
            // 
            // TabFeed
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlFeed);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "TabFeed";
            this.Size = new System.Drawing.Size(470, 443);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel pnlFeed;
    }
}
