/*
 * Lets the user change the theme colour, chat font size, notification sound and chat wallpaper.
 * The constructor copies the current values from DataStorage.Setting into the controls. The colour
 * and wallpaper buttons change only the swatch, the label and the two fields. btnSave_Click writes
 * everything back, hands a newly loaded wallpaper to TabChat, and has themed controls and open
 * conversations redraw. Batal closes through CancelButton without writing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor.Themes
{
    /// <summary>
    /// The program's settings: theme colour, chat font size, notification sound and chat
    /// wallpaper. Nothing is stored until Simpan.
    /// </summary>
    public class SettingForm : Form
    {
        private Label label1;
        private Label label2;
        private Label label3;
        internal Panel pnlColor;
        private Button btnColor;
        internal ComboBox cbFontSize;
        internal CheckBox chkSound;
        internal Label lblWallpaper;
        private Button btnWallpaper;
        internal Button btnWallpaperDefault;
        internal Button btnSave;
        private Button btnCancel;

        /// <summary>
        /// Empty for the built-in wallpaper.
        /// </summary>
        string m_wallpaperPath;
        /// <summary>
        /// Null until another wallpaper is chosen.
        /// </summary>
        Image m_wallpaper;

        public SettingForm()
        {
            InitializeComponent();
            Icon = ImageUtil.DefaultIcon;

            var setting = DataStorage.Setting;
            pnlColor.BackColor = setting.Themes;
            // SelectedIndex accepts only 0 to 3, one per size in the list, so a stored size
            // outside that range makes this setter throw.
            cbFontSize.SelectedIndex = setting.FontSize;
            // Any stored value other than "0" leaves the box ticked, and so does a null from Read,
            // so sound counts as on until it is turned off.
            chkSound.Checked = setting.Read("NotifSound") != "0";
            // A missing key becomes the empty path, so the Length check below and btnSave_Click
            // never see null.
            m_wallpaperPath = setting.Read("ChatWallpaper") ?? "";
            lblWallpaper.Text = m_wallpaperPath.Length == 0 ? "Bawaan" : m_wallpaperPath;
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            pnlColor = new Panel();
            btnColor = new Button();
            cbFontSize = new ComboBox();
            chkSound = new CheckBox();
            lblWallpaper = new Label();
            btnWallpaper = new Button();
            btnWallpaperDefault = new Button();
            btnSave = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 14);
            label1.Name = "label1";
            label1.Text = "Warna Tema";
            // 
            // pnlColor
            // 
            pnlColor.BorderStyle = BorderStyle.FixedSingle;
            pnlColor.Location = new Point(170, 10);
            pnlColor.Name = "pnlColor";
            pnlColor.Size = new Size(60, 30);
            // 
            // btnColor
            // 
            btnColor.Location = new Point(240, 9);
            btnColor.Name = "btnColor";
            btnColor.Size = new Size(136, 32);
            btnColor.TabIndex = 0;
            btnColor.Text = "Pilih Warna";
            btnColor.UseVisualStyleBackColor = true;
            btnColor.Click += new EventHandler(btnColor_Click);
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(12, 58);
            label2.Name = "label2";
            label2.Text = "Ukuran Huruf Chat";
            // 
            // cbFontSize
            // 
            cbFontSize.DropDownStyle = ComboBoxStyle.DropDownList;
            cbFontSize.Items.AddRange(new object[] { "Kecil", "Sedang", "Besar", "Sangat Besar" });
            cbFontSize.Location = new Point(170, 54);
            cbFontSize.Name = "cbFontSize";
            cbFontSize.Size = new Size(206, 30);
            cbFontSize.TabIndex = 1;
            // 
            // chkSound
            // 
            chkSound.AutoSize = true;
            chkSound.Location = new Point(12, 98);
            chkSound.Name = "chkSound";
            chkSound.TabIndex = 2;
            chkSound.Text = "Bunyikan suara notifikasi";
            chkSound.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(12, 138);
            label3.Name = "label3";
            label3.Text = "Latar Chat";
            // 
            // lblWallpaper
            // 
            lblWallpaper.AutoEllipsis = true;
            lblWallpaper.Location = new Point(170, 138);
            lblWallpaper.Name = "lblWallpaper";
            lblWallpaper.Size = new Size(206, 24);
            // 
            // btnWallpaper
            // 
            btnWallpaper.Location = new Point(170, 168);
            btnWallpaper.Name = "btnWallpaper";
            btnWallpaper.Size = new Size(120, 32);
            btnWallpaper.TabIndex = 3;
            btnWallpaper.Text = "Pilih Gambar";
            btnWallpaper.UseVisualStyleBackColor = true;
            btnWallpaper.Click += new EventHandler(btnWallpaper_Click);
            // 
            // btnWallpaperDefault
            // 
            btnWallpaperDefault.Location = new Point(296, 168);
            btnWallpaperDefault.Name = "btnWallpaperDefault";
            btnWallpaperDefault.Size = new Size(80, 32);
            btnWallpaperDefault.TabIndex = 4;
            btnWallpaperDefault.Text = "Bawaan";
            btnWallpaperDefault.UseVisualStyleBackColor = true;
            btnWallpaperDefault.Click += new EventHandler(btnWallpaperDefault_Click);
            // 
            // btnSave
            // 
            btnSave.Location = new Point(170, 222);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(100, 38);
            btnSave.TabIndex = 5;
            btnSave.Text = "Simpan";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(276, 222);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(100, 38);
            btnCancel.TabIndex = 6;
            btnCancel.Text = "Batal";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // SettingForm
            // 
            AcceptButton = btnSave;
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            CancelButton = btnCancel;
            ClientSize = new Size(390, 274);
            Controls.Add(label1);
            Controls.Add(pnlColor);
            Controls.Add(btnColor);
            Controls.Add(label2);
            Controls.Add(cbFontSize);
            Controls.Add(chkSound);
            Controls.Add(label3);
            Controls.Add(lblWallpaper);
            Controls.Add(btnWallpaper);
            Controls.Add(btnWallpaperDefault);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            Font = new Font("Segoe UI Emoji", 10.2F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SettingForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Setting Program";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The swatch holds the chosen colour until Simpan.
        /// </summary>
        private void btnColor_Click(object sender, EventArgs e)
        {
            using (var dlg = new ColorDialog())
            {
                // Because the dialog starts from the swatch's colour, cancelling it leaves the
                // colour as it was.
                dlg.Color = pnlColor.BackColor;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    pnlColor.BackColor = dlg.Color;
            }
        }

        /// <summary>
        /// The picture is opened now, so a file that isn't one is refused before it is stored.
        /// </summary>
        private void btnWallpaper_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = "Gambar|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                try
                {
                    // The path is taken only after this load succeeds, so a file that fails to
                    // open leaves the label and m_wallpaperPath on the previous choice.
                    m_wallpaper = Image.FromFile(dlg.FileName);
                }
                catch
                {
                    Popup.Error("File gambar tidak dapat dibuka");
                    return;
                }
                m_wallpaperPath = lblWallpaper.Text = dlg.FileName;
            }
        }

        private void btnWallpaperDefault_Click(object sender, EventArgs e)
        {
            // The built-in image is loaded here as well, so Simpan replaces a custom wallpaper
            // that TabChat already shows, not just the stored path.
            m_wallpaper = Properties.Resources.bg_chat_default;
            m_wallpaperPath = "";
            lblWallpaper.Text = "Bawaan";
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            var setting = DataStorage.Setting;
            // The settings are written before the notifications below, so themed controls read the
            // new colour and size when they repaint.
            setting.Themes = pnlColor.BackColor;
            setting.FontSize = cbFontSize.SelectedIndex;
            setting.Write("NotifSound", chkSound.Checked ? "1" : "0");
            setting.Write("ChatWallpaper", m_wallpaperPath);
            // Null means neither wallpaper button was used in this session, so TabChat keeps the
            // wallpaper it already has.
            if (m_wallpaper != null)
                TabChat.ChatWallpaper = m_wallpaper;

            ThemeManager.NotifyThemeChanges();
            TabChat.Instance.InvalidateAllConversation();
            Close();
        }
    }
}
