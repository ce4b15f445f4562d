/*
 * Shows one Contact's profile in a dialog and saves edits back. Callers set the static
 * CurrentContact before the form loads. On load the fields are filled from that contact, and
 * status and picture editing are switched off unless it is DataStorage.Owner. Picking a picture
 * through CropPictureForm sets updateDP. Saving then writes the name, uploads a changed status or
 * the new picture for the owner only, persists the contact and closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
	internal class ProfileForm : Form
	{
		#region WinForm Designer

		public static Contact CurrentContact = null;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pBoxProfile;
		private System.Windows.Forms.TextBox txtStatus;
		private TextBox txtContactName;
		private Button btnSimpan;
		private Label txtContact;
		private PictureBox pBoxPhone;
		internal Label lblChangePicture;
		private Label label1;
		private Label label2;

		public bool updateDP; // untuk menentukan apakah perlu kirim dp atau tidak

		public static ProfileForm Instance = null;
		public ProfileForm()
		{
			InitializeComponent();
			// Each new form overwrites this, so Instance points at the latest one created.
			Instance = this;
			this.Icon = ImageUtil.DefaultIcon;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.txtStatus = new System.Windows.Forms.TextBox();
			this.txtContactName = new System.Windows.Forms.TextBox();
			this.txtContact = new System.Windows.Forms.Label();
			this.lblChangePicture = new System.Windows.Forms.Label();
			this.btnSimpan = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pBoxPhone = new System.Windows.Forms.PictureBox();
			this.pBoxProfile = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pBoxPhone)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pBoxProfile)).BeginInit();
			this.SuspendLayout();
			// 
			// txtStatus
			// 
			this.txtStatus.Location = new System.Drawing.Point(315, 35);
			this.txtStatus.Multiline = true;
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.Size = new System.Drawing.Size(315, 91);
			this.txtStatus.TabIndex = 1;
			// 
			// txtContactName
			// 
			this.txtContactName.Location = new System.Drawing.Point(315, 168);
			this.txtContactName.Multiline = true;
			this.txtContactName.Name = "txtContactName";
			this.txtContactName.Size = new System.Drawing.Size(315, 27);
			this.txtContactName.TabIndex = 2;
			// 
			// txtContact
			// 
			this.txtContact.AutoSize = true;
			this.txtContact.BackColor = System.Drawing.Color.Transparent;
			this.txtContact.Location = new System.Drawing.Point(341, 211);
			this.txtContact.Name = "txtContact";
			this.txtContact.Size = new System.Drawing.Size(0, 23);
			this.txtContact.TabIndex = 3;
			// 
			// lblChangePicture
			// 
			this.lblChangePicture.AutoSize = true;
			this.lblChangePicture.BackColor = System.Drawing.Color.Transparent;
			this.lblChangePicture.Font = new System.Drawing.Font("Segoe UI Emoji", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblChangePicture.ForeColor = System.Drawing.Color.Black;
			this.lblChangePicture.Location = new System.Drawing.Point(90, 281);
			this.lblChangePicture.Name = "lblChangePicture";
			this.lblChangePicture.Size = new System.Drawing.Size(101, 20);
			this.lblChangePicture.TabIndex = 40;
			this.lblChangePicture.Text = "Ganti Gambar";
			this.lblChangePicture.Click += new System.EventHandler(this.lblChangePicture_Click);
			// 
			// btnSimpan
			// 
			this.btnSimpan.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnSimpan.ImageKey = "(none)";
			this.btnSimpan.Location = new System.Drawing.Point(316, 281);
			this.btnSimpan.Name = "btnSimpan";
			this.btnSimpan.Size = new System.Drawing.Size(194, 40);
			this.btnSimpan.TabIndex = 7;
			this.btnSimpan.Text = "Simpan dan Tutup";
			this.btnSimpan.UseVisualStyleBackColor = true;
			this.btnSimpan.Click += new System.EventHandler(this.btnSimpan_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(312, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(57, 23);
			this.label1.TabIndex = 41;
			this.label1.Text = "Status";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(312, 142);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 23);
			this.label2.TabIndex = 42;
			this.label2.Text = "Nama";
			// 
			// pBoxPhone
			// 
			this.pBoxPhone.Image = global::welsalor.Properties.Resources.ic_phone;
			this.pBoxPhone.Location = new System.Drawing.Point(315, 210);
			this.pBoxPhone.Name = "pBoxPhone";
			this.pBoxPhone.Size = new System.Drawing.Size(20, 20);
			this.pBoxPhone.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pBoxPhone.TabIndex = 6;
			this.pBoxPhone.TabStop = false;
			// 
			// pBoxProfile
			// 
			this.pBoxProfile.Location = new System.Drawing.Point(12, 12);
			this.pBoxProfile.Name = "pBoxProfile";
			this.pBoxProfile.Size = new System.Drawing.Size(266, 266);
			this.pBoxProfile.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pBoxProfile.TabIndex = 0;
			this.pBoxProfile.TabStop = false;
			this.pBoxProfile.Click += new System.EventHandler(this.pBoxProfile_Click);
			// 
			// ViewProfile
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(655, 333);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblChangePicture);
			this.Controls.Add(this.btnSimpan);
			this.Controls.Add(this.pBoxPhone);
			this.Controls.Add(this.txtContact);
			this.Controls.Add(this.txtContactName);
			this.Controls.Add(this.txtStatus);
			this.Controls.Add(this.pBoxProfile);
			this.Font = new System.Drawing.Font("Segoe UI Emoji", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ViewProfile";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Profil";
			this.Load += new System.EventHandler(this.ViewProfile_Load);
			((System.ComponentModel.ISupportInitialize)(this.pBoxPhone)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pBoxProfile)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


		private void ViewProfile_Load(object sender, EventArgs e)
		{

			if (CurrentContact != null)
			{
				// Each load starts with no pending picture upload.
				updateDP = false;

				txtContact.Text = CurrentContact.ID;
				txtContactName.Text = CurrentContact.Name;
				txtStatus.Text = CurrentContact.Status;
				// A missing DP falls back to a default image, e.g. DP null and IsServerPOS true
				// gives DPDefaultServer.
				pBoxProfile.Image = CurrentContact.DP != null ? CurrentContact.DP.Image : (CurrentContact.IsServerPOS == false ? ImageUtil.DPDefault : ImageUtil.DPDefaultServer);

				if (CurrentContact != ChatAPI.DataStorage.Owner)
				{
					txtStatus.ReadOnly = true;
					txtStatus.Enabled = false;
					lblChangePicture.Visible = false;
				}
			}
		}

		private void btnSimpan_Click(object sender, EventArgs e)
		{
			var contact = CurrentContact;

			contact.Name = txtContactName.Text.Trim();

			var newStatus = txtStatus.Text.Trim();
			if (contact == ChatAPI.DataStorage.Owner)
			{
				// Compared after trimming, so saving an unchanged status sends no upload.
				if (newStatus != contact.Status)
				{
					contact.Status = newStatus;
					DataStorage.UploadOwnerStatus();
				}

				if (updateDP)
				{
					DataStorage.UploadOwnerDP();
					updateDP = false;
				}
			}

			ChatAPI.DataStorage.SaveContactInfo(contact);

			this.Close();
		}

		private void BrowsePicture()
		{
			// The picture box click still lands here for other contacts, so this check is what
			// keeps them read-only.
			if (CurrentContact != ChatAPI.DataStorage.Owner) return;

			using (CropPictureForm frm = new CropPictureForm())
			{
				if (frm.ShowDialog() == DialogResult.OK)
				{
					// The contact's DP changes in memory right away; it is uploaded only when
					// Simpan is clicked.
					CurrentContact.DP = new ImageData(frm.Result);
					pBoxProfile.Image = CurrentContact.DP.Image;

					updateDP = true;
				}
			}
		}

		private void lblChangePicture_Click(object sender, EventArgs e)
		{
			BrowsePicture();
		}

		private void pBoxProfile_Click(object sender, EventArgs e)
		{
			BrowsePicture();
		}
	}
}
