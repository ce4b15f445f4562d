/*
 * Drives MainForm's chat jobs end to end against the server from ServerFixture: each test
 * activates an owner, shows the window and talks as a second user over a ServerTests.Wire. The
 * client hands work to the window's thread, so Read does the blocking wire read on a task and
 * pumps the window's messages until it finishes; Pump from Helper is used the same way to wait for
 * other conditions. Reflection with Hidden reaches private menu items, fields and methods to click
 * controls and inspect bubbles. Dispose clears static callbacks and singletons so no handler or
 * window from one test is left for the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ChatAPI;
using static ChatAPI.Notification;
using static ChatAPI.TypeHeader;
using welsalor;
using Xunit;
using static Tests.Helper;

namespace Tests
{
    // Chat jobs in the main window: the owner logged in to the server, the other user on the wire.
    [Collection("Server")]
    public class ChatJobsTests : IDisposable
    {
        /// <summary>
        /// Every test appends its own two-digit suffixes, so owners and peers differ from test to
        /// test on the shared server.
        /// </summary>
        const string Id = "62814000000";
        /// <summary>
        /// Flags for private instance members, used for every reflective lookup on forms and
        /// controls.
        /// </summary>
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        readonly ServerFixture m_fixture;
        /// <summary>
        /// Gathers the texts of popups shown during a test; tests check their messages with
        /// Assert.Contains.
        /// </summary>
        readonly Popups m_shown = new Popups();
        MainForm m_form;

        public ChatJobsTests(ServerFixture fixture)
        {
            m_fixture = fixture;
            // Each test gets new storage folders before Open activates an owner in them.
            string root = Path.Combine(Path.GetTempPath(), "welsalor-jobs-" + Guid.NewGuid().ToString("N"));
            DataStorage.Initialize(Path.Combine(root, "private"), Path.Combine(root, "public"));
        }

        public void Dispose()
        {
            // The static callbacks are cleared before the window goes, so nothing from this test
            // runs into a disposed form or into the next test.
            DataStorage.OnFeed = null;
            DataStorage.OnLastActivity = null;
            DataStorage.OnUnprocessedIncomingChat = null;
            ChatMessage.OnProgress = null;
            Conversation.CurrentConversation = null;
            // Runs what the network thread still handed the window, so that thread goes on.
            Application.DoEvents();
            m_form?.Dispose();
            // Resetting the singleton lets the next test's MainForm register itself again.
            MainForm.Instance = null;
            m_shown.Dispose();
        }

        /// <summary>
        /// Activates the owner, sets NotifSound to 0 before the window is built, shows the window
        /// and returns a wire logged in as the other user.
        /// </summary>
        ServerTests.Wire Open(string owner, string other)
        {
            m_fixture.Activate(owner);
            DataStorage.Setting.Write("NotifSound", "0");
            m_form = new MainForm();
            m_form.Show();
            return new ServerTests.Wire(m_fixture, other);
        }

        // Reads on the wire while the window runs what the client hands it.
        static Deserializer Read(ServerTests.Wire wire, TypeHeader header, Notification? type = null)
        {
            // wire.Read blocks until the message arrives, so it runs on a task while Pump keeps
            // the window thread handling what the client posts; read.Result is ready by then.
            var read = System.Threading.Tasks.Task.Run(() => wire.Read(header, type));
            Pump(() => read.IsCompleted);
            return read.Result;
        }

        static ActiveChat Show(Contact contact)
        {
            // Refreshes the chat list, then opens the contact's conversation and returns the view
            // it makes active.
            TabChat.Instance.RefreshListChat();
            TabChat.Instance.ShowConversation(contact);
            return TabChat.Instance.ActiveTabChat;
        }

        // Clicks the attach menu's item and picks the file in the dialog it opens.
        static void Attach(string item, string file)
        {
            // The dialog's answer is set first because the click below opens the dialog at once.
            AnswerFileDialog(file);
            ((ToolStripItem)typeof(TabChat).GetField(item, Hidden).GetValue(TabChat.Instance)).PerformClick();
        }

        // Clicks an item of the menu a right click on the chat's bubble opens.
        static void Menu(ActiveChat view, ChatMessage chat, string item) =>
            RightClicked(view, chat).ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();

        // Names the chat's bubble as the source of the menu that a right click on it opens.
        static ChatNode RightClicked(ActiveChat view, ChatMessage chat)
        {
            // Single throws unless exactly one bubble carries the chat's MessageId.
            ChatNode node = view.Controls.OfType<ChatNode>().Single(n => n.Properties.Chat.MessageId == chat.MessageId);
            // Mono names the menu's source control on the right click itself.
            typeof(ContextMenuStrip).GetMethod("SetSourceControl", Hidden).Invoke(node.ContextMenuStrip, new object[] { node });
            return node;
        }

        static (string, int) IdOf(Deserializer d)
        {
            string from = null;
            int id = 0;
            // Sender ID first, then message ID; both extractions must succeed.
            Assert.True(d.Extract(ref from) && d.Extract(ref id));
            return (from, id);
        }

        [Fact]
        public void PictureGoesAsJpegAndComesBackAsAFileAndBigFileIsRefused()
        {
            using (var other = Open(Id + "01", Id + "02"))
            {
                ActiveChat view = Show(DataStorage.AddContactAuto(Id + "02"));
                string file = Path.Combine(DataStorage.PublicDataDir, "f");
                // A 2000 x 1000 PNG; the attachment line reports this original size.
                new Bitmap(2000, 1000).Save(file, ImageFormat.Png);
                Attach("mnAttachPicture", file);
                Assert.Equal("Gambar ukuran 2000 x 1000", view.AttachmentText);
                view.SendChat("foto");

                Deserializer chat = Read(other, CHAT);
                Assert.Equal(Id + "01", IdOf(chat).Item1);
                byte type = 0;
                string message = null, ext = null;
                byte[] bytes = null;
                // After the two IDs, the CHAT payload holds a type byte, the text, the extension
                // and the file bytes, in that order.
                Assert.True(chat.Extract(ref type) && chat.Extract(ref message) && chat.Extract(ref ext) && chat.Extract(ref bytes));
                using (var image = Image.FromStream(new MemoryStream(bytes)))
                    Assert.Equal(("foto", ".jpg", ImageFormat.Jpeg.Guid, 1024, 512), (message, ext, image.RawFormat.Guid, image.Width, image.Height));

                // Back the other way, the file lands beside the chat.
                other.Send(CHAT, Id + "01", 7, (byte)0, "balik", ".jpg", bytes);
                // The stored file's bytes must equal the bytes sent.
                Pump(() => view.Contact.GetConversation().GetList().Any(c => c.Message == "balik" && File.ReadAllBytes(c.Attachment.FileName).SequenceEqual(bytes)));
                // So does a file with no extension.
                other.Send(CHAT, Id + "01", 8, (byte)0, "tanpa", "", bytes);
                Pump(() => view.Contact.GetConversation().GetList().Any(c => c.Message == "tanpa" && File.Exists(c.Attachment.FileName)));
                // Right clicks on the own chat's text, on the incoming picture, then the text again:
                // recall is offered on the own chat alone.
                Pump(() => view.Controls.Count == 3);
                var menus = new List<(bool, bool, bool)>();
                foreach (string text in new[] { "foto", "balik", "foto" })
                {
                    ChatNode node = RightClicked(view, view.Contact.GetConversation().GetList().First(c => c.Message == text));
                    // For "balik" the cursor goes one pixel inside the picture's rectangle; for
                    // "foto" it goes to the bubble's top-left corner, away from any picture.
                    var picture = (Rectangle)typeof(ChatNode).GetField("m_recAttachment", Hidden).GetValue(node);
                    Cursor.Position = node.PointToScreen(text == "foto" ? Point.Empty : picture.Location + new Size(1, 1));
                    // OnOpening is called directly after the cursor is placed, so the menu sets
                    // its items from what lies under the cursor.
                    Call(node.ContextMenuStrip, "OnOpening", new System.ComponentModel.CancelEventArgs());
                    ToolStripItemCollection items = node.ContextMenuStrip.Items;
                    // Records Available of items 0 and 1 and Enabled of item 3 for each click.
                    menus.Add((items[0].Available, items[1].Available, items[3].Enabled));
                }
                // The third entry repeating the first shows the menu is set afresh on every
                // opening rather than keeping what the picture turned on.
                Assert.Equal(new[] { (true, false, true), (false, true, false), (true, false, true) }, menus);

                using (var f = File.Create(file + ".bin"))
                    f.SetLength(20L * 1024 * 1024 + 1);
                Attach("mnAttachFile", file + ".bin");
                Assert.Contains("File terlalu besar, maksimum 20 MB", m_shown);
                // A refused file leaves no attachment.
                Assert.Null(view.Attachment);
            }
        }

        [Fact]
        public void RecallIsRefusedOnceReadElseCancelsOnTheOtherSideThenDeleteOneAndAll()
        {
            using (var other = Open(Id + "03", Id + "04"))
            {
                ActiveChat view = Show(DataStorage.AddContactAuto(Id + "04"));
                foreach (string text in new[] { "satu", "dua", "tiga" })
                    view.SendChat(text);
                Conversation conversation = view.Contact.GetConversation();
                ChatMessage[] sent = conversation.GetList().ToArray();
                // Waits until the server has taken all three chats, so the notifications below
                // find them SENT.
                Pump(() => sent.All(c => c.Status == CHAT_SENT));
                other.Send(NOTIFICATION, (byte)CHAT_READ, Id + "03", sent[0].MessageId);
                other.Send(NOTIFICATION, (byte)CHAT_DELIVERED, Id + "03", sent[1].MessageId);
                Pump(() => sent[0].Status == CHAT_READ && sent[1].Status == CHAT_DELIVERED);

                // "satu" is READ, so recalling it only shows the popup.
                Menu(view, sent[0], "Tarik Pesan");
                Assert.Contains("Pesan sudah dibaca/tidak dapat ditarik", m_shown);
                Menu(view, sent[1], "Tarik Pesan");
                // "dua" is only DELIVERED, so recalling it sends CHAT_CANCEL carrying its message
                // ID.
                Assert.Equal(sent[1].MessageId, IdOf(Read(other, NOTIFICATION, CHAT_CANCEL)).Item2);

                // Recalled while the send queue (held here) still has it, a chat never goes; as the
                // last chat it leaves the contact's row.
                Func<string> row = () => TabChat.Instance.ListItemChat.GetControl(view.Contact).ContactStatus.Text;
                // Holding Network's private static queue lock keeps "empat" queued while it is
                // typed, sent and recalled.
                lock (typeof(Network).GetField("m_queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                {
                    // Sets the text box and calls the private SendChat, the path a typed message
                    // takes.
                    Set(TabChat.Instance, "tbMessage", "empat");
                    Call(TabChat.Instance, "SendChat");
                    Assert.StartsWith("empat", row());
                    Menu(view, conversation.GetList().Last(), "Tarik Pesan");
                }
                // With "empat" recalled there is no recent chat, and its row text drops "empat".
                Assert.Null(DataStorage.GetRecentChat(view.Contact));
                Assert.DoesNotContain("empat", row());
                view.SendChat("lima");
                // The next CHAT the other side reads is "lima", proving "empat" never went out.
                Assert.Equal(conversation.GetList().Last().MessageId, IdOf(Read(other, CHAT)).Item2);

                Menu(view, sent[2], "Hapus Pesan");
                // "dua" and "empat" went with their recalls, and deleting "tiga" leaves "satu" and
                // "lima".
                Assert.Equal(new[] { "satu", "lima" }, conversation.GetList().Select(c => c.Message));

                // Deleting all empties the conversation, the view's bubbles, the recent chat and
                // the contact's row text.
                Menu(view, sent[0], "Hapus Semua Pesan");
                Assert.Empty(conversation.GetList());
                Assert.Empty(view.Controls);
                Assert.Null(DataStorage.GetRecentChat(view.Contact));
                Assert.DoesNotContain("lima", row());
            }
        }

        [Fact]
        public void ChatThatCannotGoFailsThenIsResentOnceTheServerIsBack()
        {
            using (Open(Id + "15", Id + "16"))
            {
                ActiveChat view = Show(DataStorage.AddContactAuto(Id + "16"));
                ChatNode node = null;
                // The resend icon's rectangle, empty until the bubble shows the failure.
                Func<Rectangle> resend = () => (Rectangle)typeof(ChatNode).GetField("m_recIconResend", Hidden).GetValue(node);
                // The finally below restarts the server on the same port and state folder even if
                // a wait fails, so later tests find it running.
                m_fixture.Server.Stop();
                try
                {
                    Pump(() => !Network.IsOnline);
                    view.SendChat("halo");
                    node = view.Controls.OfType<ChatNode>().Single();
                    // The bubble shows the failure with its Kirim Ulang icon, clicked once the server is back.
                    Pump(() => node.Properties.Chat.Status == CHAT_SEND_FAIL && !resend().IsEmpty);
                }
                finally
                {
                    m_fixture.Server.Start(ServerFixture.Port, m_fixture.StateDir);
                }
                ChatMessage chat = node.Properties.Chat;
                // A left click one pixel inside the icon resends the chat.
                Call(node, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, resend().X + 1, resend().Y + 1, 0));
                Pump(() => chat.Status == CHAT_SENT);
            }
        }

        [Fact]
        public void BroadcastGoesToEachChosenActiveContact()
        {
            using (var other = Open(Id + "05", Id + "06"))
            {
                // "A" and "B" are built with the same extra fields and "C" with a name only; every
                // listed contact except "B" is checked below.
                Contact active = new Contact(Id + "06", "A", "Ada", null, null), unchosen = new Contact(Id + "07", "B", "Ada", null, null),
                        inactive = new Contact(Id + "08", "C");
                foreach (Contact c in new[] { active, unchosen, inactive })
                    DataStorage.AddContact(c);
                ActiveChat view = Show(active);
                view.SendChat("hai");
                // The ID of "hai" is kept to send its READ after the broadcast.
                int hai = IdOf(Read(other, CHAT)).Item2;

                using (var form = new BroadcastForm())
                {
                    form.Show();
                    var list = (CheckedListBox)form.Controls.Find("ListContact", true)[0];
                    for (int i = 0; i < list.Items.Count; i++)
                        list.SetItemChecked(i, ((KeyValuePair<Contact, string>)list.Items[i]).Key != unchosen);
                    form.Controls.Find("txtPesanBroadcast", true)[0].Text = "halo semua";
                    ((Button)form.Controls.Find("btnKirim", true)[0]).PerformClick();
                }

                ChatMessage copy = active.GetConversation().GetList().Last();
                // The broadcast copy is the text after a "🔊 Pesan Broadcast" header and a blank
                // line.
                Assert.Equal("🔊 Pesan Broadcast\r\n\r\nhalo semua", copy.Message);
                Assert.Empty(unchosen.GetConversation().GetList());
                // Neither the unchosen nor the inactive contact gets a copy.
                Assert.Empty(inactive.GetConversation().GetList());
                // The other side receives the copy from the owner with the same message ID.
                Assert.Equal((Id + "05", copy.MessageId), IdOf(Read(other, CHAT)));

                // The open chat's earlier bubble still follows its ticks.
                other.Send(NOTIFICATION, (byte)CHAT_READ, Id + "05", hai);
                Pump(() => view.Controls.OfType<ChatNode>().Any(n => n.Properties.Chat.MessageId == hai && n.Properties.Chat.Status == CHAT_READ));
            }
        }

        [Fact]
        public void ContactsStatusAndPictureChangesShowInTheFeedNewestFirst()
        {
            using (var other = Open(Id + "09", Id + "10"))
            {
                Contact contact = DataStorage.AddContactAuto(Id + "10");
                // The sync's answer: the server knows the owner follows this contact.
                Pump(() => contact.Status == "Tersedia");
                // A status update from the other user goes to the feed as one entry.
                other.Send(NOTIFICATION, (byte)USER_UPDATE_STATUS, "sibuk");
                Pump(() => DataStorage.GetSortedFeed().Length == 1);
                var picture = new MemoryStream();
                new Bitmap(8, 8).Save(picture, ImageFormat.Png);
                // An 8 x 8 PNG as the new profile picture makes the second entry.
                other.Send(NOTIFICATION, (byte)USER_UPDATE_DP, picture.ToArray());

                Func<IEnumerable<string>> shown = () => TabFeed.Instance.Controls.Find("lbChange", true).Select(l => l.Text);
                Pump(() => shown().Count() == 2);
                // The later picture change is shown above the earlier status change.
                Assert.Equal(new[] { "Mengganti gambar profil", "Mengubah status: sibuk" }, shown());
            }
        }

        [Fact]
        public void BlockedContactsChatIsDroppedUntilUnblockedThenContactIsRemoved()
        {
            using (var other = Open(Id + "11", Id + "12"))
            {
                Contact contact = new Contact(Id + "12");
                // Blocking before adding makes the contact come in already blocked, and opening
                // its chat shows the blocked popup.
                DataStorage.BlockContact(contact);
                DataStorage.AddContact(contact);
                TabChat.Instance.ShowConversation(contact);
                Assert.Contains("Kontak TERBLOKIR", m_shown);
                // Chat 1, "spam", with no extension and no bytes.
                other.Send(CHAT, Id + "11", 1, (byte)0, "spam", string.Empty, Util.EmptyBytes);
                // Round trips on both sides: the server has passed the chat on and the client has read it.
                other.Send(LAST_ACTIVITY, Id + "11");
                Read(other, LAST_ACTIVITY);
                Network.RequestFriendsLastActivity();
                // The client handles "spam" before this later answer, so its absence below means
                // it was dropped.
                Pump(() => contact.LastActivity != default(DateTime));

                DataStorage.UnblockContact(contact);
                // Unblocked, the contact is synced: the server answers with its status.
                Pump(() => contact.Status == "Tersedia");
                other.Send(CHAT, Id + "11", 2, (byte)0, "halo", string.Empty, Util.EmptyBytes);
                // After unblocking, chat 2 is acknowledged as delivered by its ID.
                Assert.Equal(2, IdOf(Read(other, NOTIFICATION, CHAT_DELIVERED)).Item2);
                Func<IEnumerable<string>> unread = () => DataStorage.UnprocessedIncomingChat.GetList().Where(c => c.Contact.ID == contact.ID).Select(c => c.Message);
                Pump(() => unread().Any());
                // Only "halo" is unread, so the chat sent while blocked never arrives.
                Assert.Equal(new[] { "halo" }, unread());

                DataStorage.RemoveContact(contact);
                TabChat.Instance.RefreshListChat();
                // Once removed, the contact has no row after the list is refreshed.
                Assert.Null(TabChat.Instance.ListItemChat.GetControl(contact));
            }
        }

        [Fact]
        public void LastActivityFromTheServerLightsTheDotAndTheStatusLine()
        {
            using (Open(Id + "13", Id + "14"))
            {
                Contact contact = DataStorage.AddContactAuto(Id + "14");
                Show(contact);
                // The server's last activity turns the status line to "Online" and lights the dot
                // both in the header and in the contact's list row.
                Pump(() => TabChat.Instance.ActiveChatContactStatus.Text == "Online");
                Assert.True(TabChat.Instance.ActiveChatContactDP.Online);
                Assert.True(TabChat.Instance.ListItemChat.GetControl(contact).ContactDP.Online);
            }
        }
    }
}
