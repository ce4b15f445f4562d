/*
 * Tests the add-contact and settings forms against freshly initialised storage. Popup.Show is
 * swapped for a collector, so each refusal can be asserted as its text. xUnit builds a new
 * instance per test, so every test gets storage with the owner number set up here, and a new chat
 * screen. Dispose puts the previous Popup.Show back and disposes that screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;
using welsalor;
using welsalor.Themes;
using Xunit;

namespace Tests
{
    public class ChatScreenTests : IDisposable
    {
        /// <summary>
        /// Constructing Popups replaces Popup.Show with an appender, and disposing it restores the
        /// old delegate, so it must be disposed after every test.
        /// </summary>
        readonly Popups m_shown = new Popups();

        /// <summary>
        /// Fresh storage with an owner, and the chat screen the forms refresh.
        /// </summary>
        public ChatScreenTests()
        {
            ChatApiTests.InitStorage("6281100000001");
            // The object is not kept here; Dispose and the contact test reach it as
            // TabChat.Instance.
            new TabChat();
        }

        public void Dispose()
        {
            m_shown.Dispose();
            TabChat.Instance.Dispose();
        }

        /// <summary>
        /// Button.PerformClick raises Click only when the button can be selected, which needs a
        /// visible form, so Show comes before the click.
        /// </summary>
        static void Save(AddContactForm f, string number, string name)
        {
            f.Show();
            f.txtNumber.Text = number;
            f.txtName.Text = name;
            f.btnSave.PerformClick();
        }

        [Fact]
        public void AddContactRefusesEmptyOwnAndListedNumbers()
        {
            using (var f = new AddContactForm())
            {
                // A number of only spaces counts as empty.
                Save(f, "   ", "Kosong");
                // This is the owner number given to InitStorage in the constructor.
                Save(f, "6281100000001", "Saya");
                // Refusals leave the form open, unlike a successful save, which disposes it.
                Assert.False(f.IsDisposed);
            }
            // Stored directly rather than through the form, so the third save meets a number
            // already listed.
            DataStorage.AddContact(new Contact("6281200000002", "Budi"));
            using (var f = new AddContactForm())
                Save(f, "6281200000002", "Budi Lagi");

            Assert.Equal(new[]
            {
                "Nomor HP harus diisi",
                "Nomor HP sendiri tidak dapat ditambahkan",
                "Nomor HP 6281200000002 sudah ada di daftar kontak"
            }, m_shown);
            // The refused duplicate did not rename the stored contact, and the sorted list holds
            // only that one contact.
            Assert.Equal("Budi", Assert.Single(DataStorage.GetSortedContacts()).Name);
        }

        [Fact]
        public void AddContactStoresItAndShowsItInTheList()
        {
            var f = new AddContactForm();
            // The padded number is found below under its trimmed form, so the form trims it before
            // storing.
            Save(f, " 6281300000003 ", "Citra");

            Assert.Empty(m_shown);
            Assert.True(f.IsDisposed);
            var contact = DataStorage.FindContact("6281300000003");
            Assert.Equal("Citra", contact.Name);
            // The chat screen's list item for the contact shows the new name without any further
            // call.
            Assert.Equal("Citra", TabChat.Instance.ListItemChat.GetControl(contact).ContactName.Text);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            // Written before the form exists, so the form must read it when shown.
            DataStorage.Setting.Write("ChatWallpaper", "/tmp/latar.jpg");
            using (var f = new SettingForm())
            {
                f.Show();
                Assert.Equal("/tmp/latar.jpg", f.lblWallpaper.Text);
                // NotifSound has not been written, and the box starts checked.
                Assert.True(f.chkSound.Checked);
                // The swatch holds what the colour dialog picked.
                f.pnlColor.BackColor = Color.FromArgb(200, 30, 40);
                f.cbFontSize.SelectedIndex = 3;
                f.chkSound.Checked = false;
                f.btnWallpaperDefault.PerformClick();
                f.btnSave.PerformClick();
            }

            var setting = DataStorage.Setting;
            Assert.Equal(Color.FromArgb(200, 30, 40).ToArgb(), setting.Themes.ToArgb());
            Assert.Equal(3, setting.FontSize);
            Assert.Equal("0", setting.Read("NotifSound"));
            // The default-wallpaper button clears the stored path to an empty string, yet the chat
            // screen still has a wallpaper.
            Assert.Equal("", setting.Read("ChatWallpaper"));
            Assert.NotNull(TabChat.ChatWallpaper);

            // This form is never shown, so the values it reports must be loaded without its Load
            // event.
            using (var f = new SettingForm())
            {
                Assert.Equal(3, f.cbFontSize.SelectedIndex);
                Assert.False(f.chkSound.Checked);
                Assert.Equal("Bawaan", f.lblWallpaper.Text);
            }
        }
    }
}
