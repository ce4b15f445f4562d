namespace welsalor.BRIMENIX
{
    partial class uc_GetSchedule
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
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.cbBaby = new System.Windows.Forms.ComboBox();
            this.cbAdult = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.cbDestSt = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbDestCity = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cbSrcSt = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbSrcCity = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.dtGo = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.tbBookingCode = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.btnShowBookingCode = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.Color.DarkBlue;
            this.btnBack.FlatAppearance.BorderSize = 0;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBack.ForeColor = System.Drawing.Color.White;
            this.btnBack.Location = new System.Drawing.Point(257, 231);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(123, 33);
            this.btnBack.TabIndex = 82;
            this.btnBack.Text = "<    Kembali";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.BackColor = System.Drawing.Color.DarkBlue;
            this.btnNext.FlatAppearance.BorderSize = 0;
            this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNext.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNext.ForeColor = System.Drawing.Color.White;
            this.btnNext.Location = new System.Drawing.Point(393, 231);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(166, 33);
            this.btnNext.TabIndex = 81;
            this.btnNext.Text = "Lihat Jadwal    >";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // cbBaby
            // 
            this.cbBaby.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBaby.FormattingEnabled = true;
            this.cbBaby.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4"});
            this.cbBaby.Location = new System.Drawing.Point(158, 174);
            this.cbBaby.Name = "cbBaby";
            this.cbBaby.Size = new System.Drawing.Size(49, 24);
            this.cbBaby.TabIndex = 79;
            // 
            // cbAdult
            // 
            this.cbAdult.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAdult.FormattingEnabled = true;
            this.cbAdult.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4"});
            this.cbAdult.Location = new System.Drawing.Point(158, 144);
            this.cbAdult.Name = "cbAdult";
            this.cbAdult.Size = new System.Drawing.Size(49, 24);
            this.cbAdult.TabIndex = 77;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(25, 177);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(118, 16);
            this.label8.TabIndex = 76;
            this.label8.Text = "Bayi (max 2 tahun)";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(25, 147);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(127, 16);
            this.label10.TabIndex = 74;
            this.label10.Text = "Penumpang Dewasa";
            // 
            // cbDestSt
            // 
            this.cbDestSt.FormattingEnabled = true;
            this.cbDestSt.Location = new System.Drawing.Point(393, 91);
            this.cbDestSt.Name = "cbDestSt";
            this.cbDestSt.Size = new System.Drawing.Size(166, 24);
            this.cbDestSt.TabIndex = 73;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(293, 94);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(94, 16);
            this.label6.TabIndex = 72;
            this.label6.Text = "Stasiun Tujuan";
            // 
            // cbDestCity
            // 
            this.cbDestCity.FormattingEnabled = true;
            this.cbDestCity.Location = new System.Drawing.Point(393, 61);
            this.cbDestCity.Name = "cbDestCity";
            this.cbDestCity.Size = new System.Drawing.Size(166, 24);
            this.cbDestCity.TabIndex = 71;
            this.cbDestCity.SelectedIndexChanged += new System.EventHandler(this.cbDestCity_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(293, 64);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(77, 16);
            this.label7.TabIndex = 70;
            this.label7.Text = "Kota Tujuan";
            // 
            // cbSrcSt
            // 
            this.cbSrcSt.FormattingEnabled = true;
            this.cbSrcSt.Location = new System.Drawing.Point(112, 91);
            this.cbSrcSt.Name = "cbSrcSt";
            this.cbSrcSt.Size = new System.Drawing.Size(166, 24);
            this.cbSrcSt.TabIndex = 69;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(25, 94);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(81, 16);
            this.label5.TabIndex = 68;
            this.label5.Text = "Stasiun Asal";
            // 
            // cbSrcCity
            // 
            this.cbSrcCity.FormattingEnabled = true;
            this.cbSrcCity.Location = new System.Drawing.Point(112, 61);
            this.cbSrcCity.Name = "cbSrcCity";
            this.cbSrcCity.Size = new System.Drawing.Size(166, 24);
            this.cbSrcCity.TabIndex = 67;
            this.cbSrcCity.SelectedIndexChanged += new System.EventHandler(this.cbSrcCity_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(25, 64);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 16);
            this.label4.TabIndex = 66;
            this.label4.Text = "Kota Asal";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 16);
            this.label1.TabIndex = 65;
            this.label1.Text = "Berangkat";
            // 
            // dtGo
            // 
            this.dtGo.Checked = false;
            this.dtGo.CustomFormat = "dd MMM yyyy";
            this.dtGo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtGo.Location = new System.Drawing.Point(112, 32);
            this.dtGo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dtGo.Name = "dtGo";
            this.dtGo.Size = new System.Drawing.Size(166, 22);
            this.dtGo.TabIndex = 64;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(65, 311);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(176, 16);
            this.label2.TabIndex = 83;
            this.label2.Text = "Sudah punya Kode Booking?";
            // 
            // tbBookingCode
            // 
            this.tbBookingCode.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbBookingCode.Location = new System.Drawing.Point(257, 306);
            this.tbBookingCode.Name = "tbBookingCode";
            this.tbBookingCode.Size = new System.Drawing.Size(123, 26);
            this.tbBookingCode.TabIndex = 84;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Gray;
            this.label3.Location = new System.Drawing.Point(2, 290);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(581, 2);
            this.label3.TabIndex = 9;
            // 
            // label9
            // 
            this.label9.BackColor = System.Drawing.Color.White;
            this.label9.Location = new System.Drawing.Point(2, 291);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(581, 2);
            this.label9.TabIndex = 85;
            // 
            // btnShowBookingCode
            // 
            this.btnShowBookingCode.BackColor = System.Drawing.Color.DarkBlue;
            this.btnShowBookingCode.FlatAppearance.BorderSize = 0;
            this.btnShowBookingCode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnShowBookingCode.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnShowBookingCode.ForeColor = System.Drawing.Color.White;
            this.btnShowBookingCode.Location = new System.Drawing.Point(393, 306);
            this.btnShowBookingCode.Name = "btnShowBookingCode";
            this.btnShowBookingCode.Size = new System.Drawing.Size(166, 26);
            this.btnShowBookingCode.TabIndex = 86;
            this.btnShowBookingCode.Text = "Tampilkan    >";
            this.btnShowBookingCode.UseVisualStyleBackColor = false;
            this.btnShowBookingCode.Click += new System.EventHandler(this.btnShowBookingCode_Click);
            // 
            // uc_GetSchedule
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnShowBookingCode);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbBookingCode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.cbBaby);
            this.Controls.Add(this.cbAdult);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.cbDestSt);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cbDestCity);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.cbSrcSt);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cbSrcCity);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dtGo);
            this.Font = new System.Drawing.Font("Arial", 9.75F);
            this.Name = "uc_GetSchedule";
            this.Size = new System.Drawing.Size(584, 354);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.ComboBox cbBaby;
        private System.Windows.Forms.ComboBox cbAdult;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox cbDestSt;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cbDestCity;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cbSrcSt;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cbSrcCity;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DateTimePicker dtGo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbBookingCode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnShowBookingCode;
    }
}
