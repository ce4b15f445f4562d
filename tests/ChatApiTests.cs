/*
 * Tests the storage layer by writing through DataStorage's static members and checking what comes
 * back. InitStorage points DataStorage at new private and public folders under the temp directory
 * and saves an owner there. Reopen initializes again on the same folders, so later reads come from
 * the files rather than from memory. DataStorage is process-wide static state, so the assembly
 * attribute turns off parallel test runs to keep tests from swapping folders under one another.
 */
using System;
using System.IO;
using System.Linq;
using ChatAPI;
using ChatAPI.Connector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ChatApiTests
    {
        /// <summary>
        /// Fresh private and public folders with an owner, as after an activation.
        /// </summary>
        internal static string InitStorage(string ownerId = "6281100000001")
        {
            // A new GUID in "N" form (32 hex digits, no hyphens) gives every call its own root, so
            // no test sees files left by another.
            string root = Path.Combine(Path.GetTempPath(), "welsalor-test-" + Guid.NewGuid().ToString("N"));
            DataStorage.Initialize(Path.Combine(root, "private"), Path.Combine(root, "public"));
            // The owner is saved with a 36-byte array holding 1 to 36;
            // DatabasesReadBackAfterReopen checks only that the owner's ID survives a reopen.
            DataStorage.SaveOwner(ownerId, Enumerable.Range(1, 36).Select(i => (byte)i).ToArray());
            return root;
        }

        /// <summary>
        /// Same paths as InitStorage, so every database opens again on the files just written.
        /// </summary>
        static void Reopen(string root)
        {
            DataStorage.Initialize(Path.Combine(root, "private"), Path.Combine(root, "public"));
        }

        [Fact]
        public void DatabasesReadBackAfterReopen()
        {
            string root = InitStorage();
            var friend = new Contact("6281200000002", "Budi");
            DataStorage.AddContact(friend);
            DataStorage.SaveContactInfo(friend);
            // The contact is blocked without ever being added; after the reopen, a new Contact
            // with the same ID comes back blocked on AddContact, so blocking is kept by ID alone.
            DataStorage.BlockContact(new Contact("6281200000003"));
            DataStorage.Setting.FontSize = 3;
            DataStorage.Setting.Write("NotifSound", "0");

            // AddChat returns the outgoing chat; after the reopen it must still be OUT and
            // CHAT_PENDING, with the same MessageId as the recent chat and the queued status.
            var sent = friend.GetConversation().AddChat("halo 🔊", null);
            DataStorage.UpdateRecentChat(sent);
            DataStorage.UpdateFeed(new Feed(friend, DateTime.Now, Notification.USER_UPDATE_STATUS, "sibuk", null));
            DataStorage.UnprocessedIncomingChatStatus.Add(new ChatStatus(Notification.CHAT_READ, sent.MessageId));
            friend.GetHistory().Add(new TrxData(DateTime.Now) { TrxId = 77, Destination = "0812", Description = "Pulsa 10", Price = "10500" });

            // Every assertion below runs after re-initializing, so each value it checks has to
            // have been written to disk.
            Reopen(root);
            Assert.Equal("6281100000001", DataStorage.Owner.ID);
            var loaded = DataStorage.FindContact("6281200000002");
            Assert.Equal("Budi", loaded.Name);
            Assert.True(DataStorage.BlockedContacts.Contains("6281200000003"));
            var blocked = new Contact("6281200000003");
            DataStorage.AddContact(blocked);
            Assert.True(blocked.IsBlocked);
            Assert.Equal(3, DataStorage.Setting.FontSize);
            Assert.Equal("0", DataStorage.Setting.Read("NotifSound"));

            var chat = loaded.GetConversation().GetList().Single();
            Assert.Equal("halo 🔊", chat.Message);
            Assert.Equal(ChatMessage.TypeDirection.OUT, chat.Direction);
            Assert.Equal(Notification.CHAT_PENDING, chat.Status);
            Assert.Equal(sent.MessageId, DataStorage.GetRecentChat(loaded).MessageId);
            Assert.Equal("sibuk", DataStorage.GetSortedFeed().Single().Status);
            Assert.Equal(sent.MessageId, DataStorage.UnprocessedIncomingChatStatus[0].MessageId);
            var trx = loaded.GetHistory().FindTrxById(77);
            Assert.Equal("Pulsa 10", trx.Description);
            Assert.Equal("10500", trx.Price);
        }

        [Fact]
        public void FindContactsMatchesLeadingZeroAsCountryCode()
        {
            InitStorage();
            DataStorage.AddContact(new Contact("6281234500001", "Andi"));
            DataStorage.AddContact(new Contact("6285700000002", "Citra 0812"));
            DataStorage.AddContact(new Contact("6289900000003", "Dewi"));

            // "0812" finds Andi because the leading 0 is matched as 62 in 6281234500001, and Citra
            // because the name contains it; Dewi's 62899 matches neither way.
            var found = DataStorage.FindContacts("0812");
            Assert.Equal(new[] { "6285700000002", "6281234500001" }, found.Select(c => c.ID));
            // A lone "0" returns no contacts at all.
            Assert.Empty(DataStorage.FindContacts("0"));

            // Blocked contacts go last, by name among themselves.
            foreach (var blocked in new[] { new Contact("6281200000004", "Eko"), new Contact("6281200000005", "Budi") })
            {
                DataStorage.AddContact(blocked);
                DataStorage.BlockContact(blocked);
            }
            // Andi, Citra and Dewi are unblocked and sorted by name; Budi and Eko follow as
            // blocked, again by name, although Budi sorts first overall.
            Assert.Equal(new[] { "Andi", "Citra 0812", "Dewi", "Budi", "Eko" }, DataStorage.GetSortedContacts().Select(c => c.Name));
        }

        [Fact]
        public void FeedKeepsFiftyReplacingTheOldest()
        {
            InitStorage();
            var friend = new Contact("6281200000009");
            DataStorage.AddContact(friend);
            DateTime start = new DateTime(2026, 1, 1);
            // Fifty entries one minute apart fill the feed, s0 at 00:00 being the oldest.
            for (int i = 0; i < 50; i++)
                DataStorage.UpdateFeed(new Feed(friend, start.AddMinutes(i), Notification.USER_UPDATE_STATUS, "s" + i, null));

            // The 51st entry, a day later, must push out s0 and leave the count at 50 with "baru"
            // first.
            DataStorage.UpdateFeed(new Feed(friend, start.AddDays(1), Notification.USER_UPDATE_STATUS, "baru", null));

            var feed = DataStorage.GetSortedFeed();
            Assert.Equal(50, feed.Length);
            Assert.Equal("baru", feed[0].Status);
            Assert.DoesNotContain(feed, f => f.Status == "s0");
        }

        [Fact]
        public void HistorySearchesByTextAndByDate()
        {
            // TrxHistoryDB is opened directly on a temp file, without DataStorage.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var db = new TrxHistoryDB(file);
            db.Add(new TrxData(new DateTime(2026, 3, 5, 9, 0, 0)) { TrxId = 1, Destination = "08123", Description = "Pulsa Telkomsel" });
            db.Add(new TrxData(new DateTime(2026, 3, 5, 21, 0, 0)) { TrxId = 2, Destination = "5300", Description = "Token PLN" });
            db.Add(new TrxData(new DateTime(2026, 3, 6, 9, 0, 0)) { TrxId = 3, Destination = "0857", Description = "PULSA Indosat" });

            // " pulsa " is trimmed and matched regardless of case, finding "Pulsa Telkomsel" (1)
            // and "PULSA Indosat" (3); "5300" finds trx 2 by destination.
            Assert.Equal(new long[] { 1, 3 }, db.FindTrxByAny(" pulsa ").Select(t => t.TrxId));
            Assert.Equal(new long[] { 2 }, db.FindTrxByAny("5300").Select(t => t.TrxId));
            // A blank query gives null, not an empty list.
            Assert.Null(db.FindTrxByAny("  "));
            // 23:59 on 5 March still returns both of that day's entries, 09:00 and 21:00, so only
            // the date of the argument is compared.
            Assert.Equal(new long[] { 1, 2 }, db.FindTrxByDate(new DateTime(2026, 3, 5, 23, 59, 0)).Select(t => t.TrxId));

            // The reply's first field "2" picks trx 2, and its fourth field carries the receipt
            // HTML.
            db.Update(new TrxResult(new[] { "2", "0", "Sukses", "<p>struk</p>", "0" }));
            // A second instance on the same file shows the update has been written to disk.
            var updated = new TrxHistoryDB(file).FindTrxById(2);
            Assert.True(updated.IsStrukAvailable);
            Assert.Equal("<p>struk</p>", updated.GetStruk());

            // A reply with no status number keeps the default, Hubungi CS.
            db.Update(new TrxResult(new[] { "3", "", "?", "" }));
            Assert.Equal("Hubungi CS", db.FindTrxById(3).GetStatus());
        }

        [Fact]
        public void Utf16TextDropsAnOddTrailingByte()
        {
            // UTF-16 needs two bytes a character, so a single byte gives "", and 65, 0, 66 gives
            // "A" (65, 0 read little-endian) with the spare 66 dropped.
            Assert.Equal("", StringEncoder.UTF16.GetString(new byte[] { 65 }));
            Assert.Equal("A", StringEncoder.UTF16.GetString(new byte[] { 65, 0, 66 }));
        }
    
        [Fact]
        public void EnterJoinsUnreadChatsAndStoredStatuses()
        {
            // Builds the state EnterConversation has to merge: one outgoing chat, a stored
            // DELIVERED status for it and one unread incoming chat.
            InitStorage();
            var friend = new Contact("6281200000002");
            DataStorage.AddContact(friend);
            var sent = friend.GetConversation().AddChat("pesan", null);
            DataStorage.UnprocessedIncomingChatStatus.Add(new ChatStatus(Notification.CHAT_DELIVERED, sent.MessageId));
            DataStorage.AddUnprocessedIncomingChat(new ChatMessage(friend, ChatMessage.TypeChat.TEXT, 5, "balasan", Attachment.Empty,
                DateTime.Now, Notification.CHAT_DELIVERED, ChatMessage.TypeDirection.IN));
            Assert.Equal(1, DataStorage.UnreadChatCount);

            // Entering moves the incoming chat after the sent one, applies the stored status to
            // the sent chat and empties both unprocessed lists.
            friend.EnterConversation();

            var list = friend.GetConversation().GetList();
            Assert.Equal(new[] { "pesan", "balasan" }, list.Select(c => c.Message));
            Assert.Equal(Notification.CHAT_DELIVERED, list[0].Status);
            Assert.Equal(0, DataStorage.UnreadChatCount);
            Assert.Equal(0, DataStorage.UnprocessedIncomingChatStatus.Count);
            // Closing clears Conversation.CurrentConversation.
            friend.CloseConversation();
            Assert.Null(Conversation.CurrentConversation);
        }
    }
}
