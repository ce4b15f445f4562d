/*
 * Exercises the profile, POS info, transaction history, agent administration and manual chat
 * through the real forms against the shared server started by ServerFixture. Each test gets
 * storage under its own temp root and logs an owner in through Activate. POS windows get Program's
 * callbacks on a WindowsFormsSynchronizationContext, so replies from the network thread are posted
 * to the UI thread and handled while Pump runs. Being in the "Server" collection, these tests
 * share one server and do not run in parallel with ServerTests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector;
using ChatServer;
using welsalor;
using Xunit;
using static Tests.Helper;

namespace Tests
{
    // Profile, POS Info, Data Trx, Administrasi and Chat Manual through the forms against the
    // stand-in; POS replies reach the POS window through Program's own callbacks.
    [Collection("Server")]
    public class ProfilePosJobsTests : IDisposable
    {
        readonly ServerFixture m_fixture;
        /// <summary>
        /// A unique folder per test instance keeps one test's stored contacts and history out of
        /// another's.
        /// </summary>
        readonly string m_root = Path.Combine(Path.GetTempPath(), "welsalor-jobs-" + Guid.NewGuid().ToString("N"));
        readonly Popups m_shown = new Popups();

        public ProfilePosJobsTests(ServerFixture fixture)
        {
            m_fixture = fixture;
            DataStorage.Initialize(Path.Combine(m_root, "private"), Path.Combine(m_root, "public"));
        }

        // Unhooks the forms from the network thread and runs what it already sent them, so no
        // Invoke is left waiting on a form that is gone.
        public void Dispose()
        {
            m_shown.Dispose();
            // Clears every public static field of Contact, such as the OnTrx hook the data test
            // sets.
            foreach (FieldInfo f in typeof(Contact).GetFields(BindingFlags.Public | BindingFlags.Static))
                f.SetValue(null, null);
            DataStorage.OnUnprocessedIncomingChat = null;
            DataStorage.OnFeed = null;
            DataStorage.OnLastActivity = null;
            ChatMessage.OnProgress = null;
            // The condition is never true, so this just pumps four rounds of about 50 ms. The
            // assertion passes because tries is under 200.
            Pump(() => false, 4);
        }

        // A logged-in owner's POS window, with Program's callbacks.
        TrxForm OpenPos(string ownerId, string posId, Action<Contact> beforeOpen = null)
        {
            m_fixture.Activate(ownerId);
            var pos = new Contact(posId);
            DataStorage.AddContact(pos);
            // Runs after the contact is stored but before the callbacks and window exist, so
            // history it adds is present when the window first lists it.
            beforeOpen?.Invoke(pos);
            // RegisterPosCallbacks is not public, so it is invoked by reflection.
            Call(typeof(Program), "RegisterPosCallbacks", new WindowsFormsSynchronizationContext());
            return TrxForm.Get(pos);
        }

        [Fact]
        public void ProfileRenamesAContactAndUploadsOwnerStatusAndPicture()
        {
            const string owner = "6281300000081";
            m_fixture.Activate(owner);
            string photo = Path.Combine(m_root, "foto.jpg");
            // A blank 900 by 600 bitmap saved as JPEG for the picture dialog.
            new Bitmap(900, 600).Save(photo, System.Drawing.Imaging.ImageFormat.Jpeg);
            byte[] picture;
            using (var other = new ServerTests.Wire(m_fixture, "6281300000082"))
            {
                // The second user syncs the owner as a contact and waits for the reply before any
                // change is made; the status and picture notifications are read on this connection
                // later.
                other.Send(TypeHeader.CONTACT_SYNC, owner, string.Empty, 0);
                other.Read(TypeHeader.CONTACT_SYNC);

                // The form takes its contact from the static CurrentContact, so it is set before
                // construction.
                DataStorage.AddContact(ProfileForm.CurrentContact = new Contact("6281300000083"));
                var form = new ProfileForm();
                form.Show();
                // For a contact other than the owner, the status box is disabled and the
                // change-picture link hidden.
                Assert.False(Find<TextBox>(form, "txtStatus").Enabled || form.lblChangePicture.Visible);
                // The padded name is stored trimmed, as the reload at the end shows.
                Set(form, "txtContactName", " Budi ");
                Click(form, "btnSimpan");

                ProfileForm.CurrentContact = DataStorage.Owner;
                (form = new ProfileForm()).Show();
                Set(form, "txtStatus", "Sedang rapat");
                // A JPEG photo (24-bit) picked, turned and saved in the crop dialog, once it shows
                // the picture: the dialog is visible while its file dialog is still open.
                AnswerFileDialog(photo);
                // The timers answer the file dialog and then the crop dialog while BrowsePicture
                // waits on them modally.
                AnswerForm(f => f is CropPictureForm && Find<PictureCrop>(f, "picCrop").Image != null, crop =>
                {
                    Click(crop, "btnRotateLeft");
                    Click(crop, "btnSave");
                });
                Call(form, "BrowsePicture");
                // Captured before saving, to compare with what the other user receives and with
                // what survives a reload.
                picture = DataStorage.Owner.DP.Data;
                Click(form, "btnSimpan");

                string id = null, status = null;
                byte[] dp = null;
                // Read skips packets until both header and notification type match, then the
                // fields come out in order: id, then status.
                Deserializer buf = other.Read(TypeHeader.NOTIFICATION, Notification.USER_UPDATE_STATUS);
                Assert.True(buf.Extract(ref id) && buf.Extract(ref status) && id == owner && status == "Sedang rapat");
                buf = other.Read(TypeHeader.NOTIFICATION, Notification.USER_UPDATE_DP);
                Assert.True(buf.Extract(ref id) && buf.Extract(ref dp) && id == owner);
                Assert.Equal(picture, dp);
            }

            // Initializing again from the same folders reloads from disk, so these checks prove
            // the changes were saved.
            DataStorage.Initialize(Path.Combine(m_root, "private"), Path.Combine(m_root, "public"));
            Assert.Equal("Budi", DataStorage.FindContact("6281300000083").Name);
            Assert.Equal("Sedang rapat", DataStorage.Owner.Status);
            Assert.Equal(picture, DataStorage.Owner.DP.Data);
        }

        [Fact]
        public void InfoTabShowsTheAgentsDataAndSaldo()
        {
            TrxForm form = OpenPos("6281300000084", "pulsa_info");
            // The agent data and saldo come from the server, so this waits up to ten seconds for
            // the label.
            Pump(() => Find<Label>(form, "lbAgen").Text.Contains("Nama : Agen 6281300000084\r\nAlamat : -\r\nID : 6281300000084\r\nSaldo : Rp 1000000"));
        }

        [Fact]
        public void DataTrxChecksAPendingOneAtTheStandInThenSearches()
        {
            TrxForm form = OpenPos("6281300000085", "pulsa_data", pos =>
            {
                // A purchase the stand-in took whose answer never came: still PENDING here.
                var pending = new TrxData(DateTime.Now) { TrxId = 8501, Destination = "081200008501", Description = "Pulsa 10rb", TrxStatus = 1 };
                TrxResult lost = null;
                // The reply for this POS is captured and dropped, so the entry added next keeps
                // its pending status while the server has already handled it.
                Contact.OnTrx = (c, r) => { if (c.Equals(pos)) lost = r; };
                pos.Trx(pending, "S10", Server.DefaultPin, string.Empty);
                ServerFixture.WaitFor(() => lost != null);
                pos.GetHistory().Add(pending);
                // Its fixed date is what the first column shows after the search.
                pos.GetHistory().Add(new TrxData(new DateTime(2026, 1, 2)) { TrxId = 8502, Destination = "530000008502", Description = "Token PLN", TrxStatus = 2 });
            });
            var history = OpenTab<uc_History>(form);
            ListView list = Find<ListView>(history, "lvHistory");
            // Joins column 1, the destination, of each row in list order.
            Func<string> shown = () => string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            Assert.Equal("081200008501,530000008502", shown());

            list.Items[0].Selected = true;
            Click(history, "btnCheckStatus");
            // Check Status asks the server, whose answer turns the row to SUKSES and makes a
            // receipt available.
            Pump(() => list.Items[0].SubItems[4].Text == "SUKSES");
            Assert.True(form.ContactServer.GetHistory().FindTrxById(8501).IsStrukAvailable);
            HtmlForm receipt = Application.OpenForms.OfType<HtmlForm>().Last();
            Assert.Contains("081200008501", Find<uc_Html>(receipt, "htmlHost").DocumentText);
            receipt.Close();

            // The lower-case search matches the second entry's description, so only that row
            // remains.
            Set(history, "txtSearch", "pln");
            Click(history, "btnSearch");
            Assert.Equal("530000008502", shown());
            Assert.Equal("02/01/26 00:00:00", list.Items[0].Text);
        }

        [Fact]
        public void AdministrasiRegistersTransfersToAndDeactivatesADownline()
        {
            TrxForm form = OpenPos("6281300000086", "pulsa_admin");
            Contact pos = form.ContactServer;
            Func<string> answer = () => DataStorage.GetRecentChat(pos)?.Message;
            // Every PIN form gets the server's default PIN, and TrxForm's message boxes are
            // closed, for the whole block.
            using (AnswerDialogs(Server.DefaultPin))
            {
                var register = OpenTab<uc_RegisterAgen>(form, "Daftar Agen");
                Set(register, "tbName", "Rina");
                Set(register, "tbHp", "081311110002");
                Set(register, "tbAddress", "Jl. Mawar 2");
                Click(register, "btnSend");
                // The first send lacks a postal code and is refused with a popup.
                Assert.Equal("Kode Pos belum diisi", m_shown.Last());
                Set(register, "tbPostalCode", "40111");
                Click(register, "btnSend");
                // The server's answer arrives as the POS contact's most recent chat.
                Pump(() => answer() != null);
                Assert.Equal("Pendaftaran downline berhasil: AG0002 Rina, HP 6281311110002. PIN awal 1234.", answer());

                // The Info tab's list, asked for again, leads to the transfer.
                var info = OpenTab<uc_AgenInfo>(form);
                ListView downlines = Find<ListView>(info, "lvDownline");
                // Asks the server for the agent info again, so the list fills with the new
                // downline.
                pos.AgenInfo();
                Pump(() => downlines.Items.Count == 1);
                Assert.Equal(new[] { "AG0002 - Aktif - Rina - 6281311110002", "S=0" },
                             downlines.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                downlines.Items[0].Selected = true;
                Click(info, "btnTransfer");
                var transfer = Find<uc_TransferDeposit>(form, "uc_TransferDeposit");
                Assert.Equal(downlines.Items[0].Text, transfer.Target);
                // Typed with a dot as thousands separator: 1.000.000 minus 50.000 leaves the Rp
                // 950.000 in the description.
                Set(transfer, "tbAmount", "50.000");
                Click(transfer, "btnSend");
                Pump(() => pos.GetHistory().GetList().Any());
                Assert.Equal("Transfer deposit Rp 50.000 ke AG0002 (Rina) berhasil. Sisa saldo Rp 950.000", pos.GetHistory().GetList().Single().Description);

                // Back on the Info tab, where the downline is still selected.
                OpenTab<uc_AgenInfo>(form);
                Click(info, "btnDeactivate");
                // The most recent chat is still the registration answer until the deactivation
                // reply replaces it.
                Pump(() => answer().StartsWith("Downline"));
                Assert.Equal("Downline AG0002 (Rina) sekarang nonaktif.", answer());
            }
        }

        [Fact]
        public void ChatManualAsksAPosContactForItsSaldo()
        {
            m_fixture.Activate("6281300000087");
            // Notification sound off for the incoming reply.
            DataStorage.Setting.Write("NotifSound", "0");
            var pos = new Contact("pulsa_chat");
            DataStorage.AddContact(pos);
            var main = new MainForm();
            try
            {
                main.Show();
                // A right click (WM_CONTEXTMENU) on the contact, then Chat Manual.
                ItemContact item = TabChat.Instance.ListItemChat.GetControl(pos);
                // lParam of -1 marks the context menu as opened from the keyboard, so no mouse
                // position is needed.
                Call(item, "WndProc", Message.Create(item.Handle, 0x7B, item.Handle, (IntPtr)(-1)));
                item.ContextMenuStrip.Items["mnChatManual"].PerformClick();
                item.ContextMenuStrip.Close();
                Set(TabChat.Instance, "tbMessage", "saldo");
                // SendChat is private and sends the text box's content to the selected contact.
                Call(TabChat.Instance, "SendChat");

                // Two entries: the sent question, then the POS contact's reply.
                Pump(() => pos.GetConversation().GetList().Count == 2);
                List<ChatMessage> chats = pos.GetConversation().GetList();
                Assert.Equal(("saldo", Notification.CHAT_SENT), (chats[0].Message, chats[0].Status));
                Assert.Equal(ChatMessage.TypeDirection.IN, chats[1].Direction);
            }
            finally
            {
                // Runs Dispose before tearing down the window and conversation, so the network
                // thread's hooks are gone first.
                Dispose();
                pos.CloseConversation();
                main.Dispose();
                // Cleared so the static Instance does not point at the disposed window in later
                // tests.
                MainForm.Instance = null;
            }
        }
    }
}
