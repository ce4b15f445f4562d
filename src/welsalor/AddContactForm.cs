/*
 * Dialog that reads a phone number and an optional name and builds a Contact from them. It rejects
 * an empty number, the owner's own number, or a number already in the list. On success it saves
 * and syncs the contact, refreshes the chat tab and closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// Adds a contact by phone number, with an optional name.
    /// </summary>
    public class AddContactForm : Form
    {
        private Label label1;
        private Label label2;
        internal TextBox txtNumber;
        internal TextBox txtName;
        internal Button btnSave;

        public AddContactForm()
        {
            InitializeComponent();
            Icon = ImageUtil.DefaultIcon;
        }

        /// <summary>
        /// AcceptButton makes Enter in either box run btnSave_Click.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            label2 = new Label();
            txtNumber = new TextBox();
            txtName = new TextBox();
            btnSave = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 12);
            label1.Name = "label1";
            label1.Text = "Nomor HP";
            // 
            // txtNumber
            // 
            txtNumber.Location = new Point(12, 36);
            txtNumber.MaxLength = 20;
            txtNumber.Name = "txtNumber";
            txtNumber.Size = new Size(336, 30);
            txtNumber.TabIndex = 0;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(12, 72);
            label2.Name = "label2";
            label2.Text = "Nama";
            // 
            // txtName
            // 
            txtName.Location = new Point(12, 96);
            txtName.Name = "txtName";
            txtName.Size = new Size(336, 30);
            txtName.TabIndex = 1;
            // 
            // btnSave
            // 
            btnSave.Location = new Point(211, 138);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(137, 38);
            btnSave.TabIndex = 2;
            btnSave.Text = "Simpan";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // AddContactForm
            // 
            AcceptButton = btnSave;
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            ClientSize = new Size(360, 188);
            Controls.Add(label1);
            Controls.Add(txtNumber);
            Controls.Add(label2);
            Controls.Add(txtName);
            Controls.Add(btnSave);
            Font = new Font("Segoe UI Emoji", 10.2F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddContactForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Tambah Kontak";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The new contact is stored, its profile asked from the server and the chat list shown
        /// again. The form stays open after a refusal.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            var number = txtNumber.Text.Trim();
            if (number.Length == 0)
            {
                Popup.Error("Nomor HP harus diisi");
                return;
            }

            // Contact lowers the ID, so the comparison is made on its ID.
            var contact = new Contact(number, txtName.Text.Trim());
            if (contact.ID == DataStorage.Owner.ID)
            {
                Popup.Error("Nomor HP sendiri tidak dapat ditambahkan");
                return;
            }

            // A false result is taken to mean the number is already listed, and then the contact
            // is neither saved nor synced.
            if (!DataStorage.AddContact(contact))
            {
                Popup.Error("Nomor HP " + number + " sudah ada di daftar kontak");
                return;
            }

            DataStorage.SaveContactInfo(contact);
            DataStorage.SyncContact(contact);
            TabChat.Instance.RefreshListChat();
            Close();
        }
    }
}
