namespace welsalor.BRIMENIX
{
    partial class uc_KelasKereta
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.cbSelected = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbSelected
            // 
            this.cbSelected.AutoSize = true;
            this.cbSelected.Location = new System.Drawing.Point(15, 5);
            this.cbSelected.Name = "cbSelected";
            this.cbSelected.Size = new System.Drawing.Size(15, 14);
            this.cbSelected.TabIndex = 2;
            this.cbSelected.UseVisualStyleBackColor = true;
            this.cbSelected.MouseLeave += new System.EventHandler(this.uc_TipeKereta_MouseLeave);
            this.cbSelected.MouseEnter += new System.EventHandler(this.uc_TipeKereta_MouseEnter);
            this.cbSelected.CheckedChanged += new System.EventHandler(this.cbSelected_CheckedChanged);
            // 
            // uc_TipeKereta
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbSelected);
            this.Font = new System.Drawing.Font("Arial", 11.25F);
            this.Name = "uc_TipeKereta";
            this.Size = new System.Drawing.Size(430, 48);
            this.MouseLeave += new System.EventHandler(this.uc_TipeKereta_MouseLeave);
            this.Click += new System.EventHandler(this.uc_TipeKereta_Click);
            this.MouseEnter += new System.EventHandler(this.uc_TipeKereta_MouseEnter);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox cbSelected;
    }
}
