/*
 * Static store for the signed-in owner, the contacts, blocked IDs, settings, feed and chat
 * records, all kept in files under the directories passed to Initialize, which must run first.
 * Activation probes the server on a background thread and waits on an event that
 * SetActivationResult sets; a successful result saves the owner and key and then logs in. Login
 * and sync requests are only queued with Network, and SetLoginResult later starts the network
 * service and a throttled contact sync. Feed and recent-chat readers prune entries whose contact
 * has left the persistent ID store.
 */
namespace ChatAPI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    public static class DataStorage
    {
        // Activation
        private static string m_activationOwnerId;
        /// <summary>
        /// Non-null only while ActivationWaitTransmit waits for a server reply; SetActivationResult
        /// sets it to end that wait early.
        /// </summary>
        private static ManualResetEvent m_activationWaitEvent;

        // All Contacts
        private static List<Contact> m_allContacts;
        /// <summary>
        /// Persistent list of contact IDs matching the Contact objects in m_allContacts; AddContact
        /// and RemoveContact change both together.
        /// </summary>
        private static StringDB m_allContactsId;
        private static string m_rootDB;
        private static string m_rootContactDB;
        private static string m_publicDataDir;

        /// <summary>
        /// Owner's key, set by LoadOwner or SaveOwner and cleared on a forced reset; it encrypts
        /// the login and broadcast payloads.
        /// </summary>
        internal static byte[] CryptoKey;

        /// <summary>
        /// The hooks raised in this class are checked for null first, so leaving them unset is
        /// allowed.
        /// </summary>
        public static Action<bool> OnActivation;
        public static Action<LoginStatus> OnLogin;
        public static Action<ChatMessage> OnUnprocessedIncomingChat;
        public static Action<Contact> OnLastActivity;
        public static Action<Feed> OnFeed;

        public static SettingDB Setting;
        public static StringDB BlockedContacts;

        public static Contact Owner;

        #region Activation related code

        /// <summary>
        /// Activation packet layout is the owner ID, then a request type byte. Callers here pass 0
        /// to ask for a code and 1 to submit one, and CreateActivationSubmitCode appends the code.
        /// </summary>
        private static NSerializer CreateActivationRequest(string ownerID, byte typeRequest)
        {
            NSerializer buf = new NSerializer(TypeHeader.ACTIVATION);

            buf.Add(ownerID);
            buf.Add(typeRequest);

            return buf;
        }

        private static NSerializer CreateActivationSubmitCode(string ownerID, string smsActivationCode)
        {
            NSerializer buf = CreateActivationRequest(ownerID, 1);

            buf.Add(smsActivationCode);

            return buf;
        }

        /// <summary>
        /// Calls Network.Connect up to 18 times, sleeping 500 ms after every failure but the last,
        /// so it gives up after about 8.5 seconds offline. Once online it sends the packet and
        /// waits up to 12 seconds. The result is true only if SetActivationResult set the event
        /// within that time.
        /// </summary>
        private static bool ActivationWaitTransmit(NSerializer buf)
        {
            int attempts = 18;

            while (true)
            {
                Network.Connect();

                if (Network.IsOnline)
                    break;

                if (--attempts == 0)
                    return false;

                Thread.Sleep(500);
            }

            // The event is created before transmitting, so a reply that comes back quickly already
            // finds an event to set.
            m_activationWaitEvent = new ManualResetEvent(false);
            Network.Transmit(buf, null);

            bool result = m_activationWaitEvent.WaitOne(12000, false);
            m_activationWaitEvent = null;
            return result;
        }

        /// <summary>
        /// Probes the server with a submit-code packet whose owner ID and code are both empty. If
        /// no reply comes, the connection is closed and the probe is sent once more after a fresh
        /// connect. In the worst case this takes two full rounds of connect attempts and reply
        /// waits.
        /// </summary>
        private static bool ActivationTestServerResponse()
        {
            NSerializer buf = CreateActivationSubmitCode(string.Empty, string.Empty);

            if (!ActivationWaitTransmit(buf))
            {
                Network.Close();

                if (!ActivationWaitTransmit(buf))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Runs inside the delegate given to Util.StartThread. onComplete reports only whether the
        /// probe got a reply; the code request is then sent without waiting, and its outcome is not
        /// reported here.
        /// </summary>
        public static void ActivationRequestCode(string ownerID, Action<bool> onComplete)
        {
            Util.StartThread(delegate
            {
                bool reachable = ActivationTestServerResponse();

                if (reachable)
                    Network.Transmit(CreateActivationRequest(ownerID, 0), null);

                onComplete(reachable);
            });
        }

        public static void ActivationSubmitCode(string ownerID, string smsActivationCode, Action<bool> onComplete)
        {
            Util.StartThread(delegate
            {
                bool reachable = ActivationTestServerResponse();

                if (reachable)
                {
                    // Set only after the probe, so while the probe's reply is handled this call
                    // has not yet stored an owner ID. SetActivationResult then takes the failure
                    // path that only releases the wait.
                    m_activationOwnerId = ownerID;
                    Network.Transmit(CreateActivationSubmitCode(ownerID, smsActivationCode), null);
                }

                onComplete(reachable);
            });
        }

        /// <summary>
        /// cryptoKey must not be null. Success needs a pending owner ID and a key of exactly 36
        /// bytes; it saves the owner, clears the pending ID, queues a login and reports true. A
        /// failure while a probe waits only releases the wait and reports nothing. A failure with
        /// no waiter reports false through OnActivation.
        /// </summary>
        internal static void SetActivationResult(byte[] cryptoKey)
        {
            // Read once: the waiting thread clears the field when its wait ends.
            ManualResetEvent waitEvent = m_activationWaitEvent;
            bool success =
                !string.IsNullOrEmpty(m_activationOwnerId) &&
                cryptoKey.Length == 36;

            if (success)
            {
                SaveOwner(m_activationOwnerId, cryptoKey);
                m_activationOwnerId = null;
                Login();
            }
            else if (waitEvent != null)
            {
                waitEvent.Set();
                return;
            }

            if (OnActivation != null)
                OnActivation(success);
        }

        #endregion

        /// <summary>
        /// Each contact has its own folder, named by its ID, under the contacts directory set by
        /// Initialize.
        /// </summary>
        internal static string GetContactDir(string id)
        {
            return Path.Combine(m_rootContactDB, id);
        }

        private static void PrepareContactDirectory(Contact contact)
        {
            string rootDir = GetContactDir(contact.ID);

            if (!System.IO.Directory.Exists(rootDir))
                System.IO.Directory.CreateDirectory(rootDir);
        }

        public static string PublicDataDir { get { return m_publicDataDir; } }

        /// <summary>
        /// Opens contacts.fdt only the first time; later calls reuse the open store and rebuild
        /// m_allContacts from it.
        /// </summary>
        private static void LoadAllContactsInfo()
        {
            m_allContacts = new List<Contact>();

            if (m_allContactsId == null)
                m_allContactsId = new StringDB(Path.Combine(m_rootDB, "contacts.fdt"), StringEncoder.UTF8);

            if (!System.IO.Directory.Exists(m_rootContactDB))
                System.IO.Directory.CreateDirectory(m_rootContactDB);

            // The index advances only when a contact loads, because RemoveAt shifts the next ID
            // into slot i.
            for (int i = 0; i < m_allContactsId.Count; )
            {
                Contact contact = LoadContactInfo(m_allContactsId[i]);

                if (contact == null)
                {// metadata of this contact not found
                    m_allContactsId.RemoveAt(i);
                }
                else
                {
                    m_allContacts.Add(contact);
                    i++;
                }
            }
        }

        /// <summary>
        /// Returns null only when the contact's folder is missing. A missing or short info.fdt
        /// still yields a Contact with fields left null. Picture and extra info are read only when
        /// name, status and picture bytes all extract, and an empty picture array means no picture.
        /// BlockedContacts is read here, so Initialize opens it first.
        /// </summary>
        private static Contact LoadContactInfo(string id)
        {
            string contactDir = DataStorage.GetContactDir(id);
            if (!System.IO.Directory.Exists(contactDir))
                return null;

            string infoFileName = Path.Combine(contactDir, "info.fdt");
            string name = null, status = null, extraInfo = null;
            ImageData dp = null;

            if (File.Exists(infoFileName))
            {
                Deserializer buf = new Deserializer(File.ReadAllBytes(infoFileName));
                byte[] imageData = null;

                if (buf.Extract(ref name) && buf.Extract(ref status) && buf.Extract(ref imageData))
                {
                    buf.Extract(ref extraInfo);

                    if(imageData != null && imageData.Length > 0)
                        dp = new ImageData(imageData);
                }
            }

            return new Contact(id, name, status, dp, extraInfo) { IsBlocked = DataStorage.BlockedContacts.Contains(id) };
        }

        /// <summary>
        /// Does nothing before Initialize or when the contact has no folder, so the folder has to
        /// exist first, as AddContact or SaveOwner creates it. Field order matches LoadContactInfo,
        /// and FileMode.Create replaces any earlier info.fdt.
        /// </summary>
        public static void SaveContactInfo(Contact contact)
        {
            if (string.IsNullOrEmpty(m_rootContactDB))
                return;

            string contactDir = DataStorage.GetContactDir(contact.ID);
            if (!System.IO.Directory.Exists(contactDir))
                return;

            Serializer buf = new Serializer();

            buf.Add(contact.Name);
            buf.Add(contact.Status);
            buf.Add(Util.GuardValue(contact.DP == null ? null : contact.DP.Data));
            buf.Add(contact.ExtraInfo);

            using (FileStream s = new FileStream(Path.Combine(contactDir, "info.fdt"), FileMode.Create))
                buf.SaveTo(s);
        }

        /// <summary>
        /// Registers the server as a contact if it is new, then returns a fresh Contact read from
        /// disk rather than the object passed in.
        /// </summary>
        public static Contact LoadServer(Contact server)
        {
            DataStorage.AddContact(server);
            return LoadContactInfo(server.ID);
        }

        /// <summary>
        /// Requires Owner to be set. Returns false with no change for the owner's own ID or an ID
        /// already stored. Otherwise it creates the folder and adds the contact to both lists, but
        /// writes no info.fdt.
        /// </summary>
        public static bool AddContact(Contact contact)
        {
            if (DataStorage.Owner.ID == contact.ID ||
                m_allContactsId.Contains(contact.ID))
                return false;

            PrepareContactDirectory(contact);
            // A contact blocked before, then removed, stays blocked when it comes back.
            contact.IsBlocked = DataStorage.BlockedContacts.Contains(contact.ID);
            m_allContactsId.Add(contact.ID);
            m_allContacts.Add(contact);

            return true;
        }

        /// <summary>
        /// An unknown ID gets a bare Contact that is registered, has its info file written and gets
        /// a sync queued; a known ID returns the listed object.
        /// </summary>
        public static Contact AddContactAuto(string id)
        {
            Contact contact = FindContact(id);

            if (contact == null)
            {
                contact = new Contact(id);
                AddContact(contact);
                SaveContactInfo(contact);
                SyncContact(contact);
            }

            return contact;
        }

        /// <summary>
        /// Deletes the contact's folder and everything in it. The passed object may not be the
        /// listed instance, so the list entry is looked up again by ID before it is removed. The
        /// blocked list is left unchanged.
        /// </summary>
        public static void RemoveContact(Contact contact)
        {
            contact.CloseConversation();

            string contactDir = DataStorage.GetContactDir(contact.ID);
            if (System.IO.Directory.Exists(contactDir))
                System.IO.Directory.Delete(contactDir, true);

            int index = m_allContactsId.IndexOf(contact.ID);
            if (index >= 0)
            {
                m_allContactsId.RemoveAt(index);
                contact = FindContact(contact.ID);
                if (contact != null)
                    m_allContacts.Remove(contact);
            }
        }

        public static Contact FindContact(string id)
        {
            foreach (Contact item in m_allContacts)
                if (string.Equals(item.ID, id))
                    return item;
            return null;
        }

        /// <summary>
        /// Returns a copy sorted with Contact.Comparer; the stored list keeps its order.
        /// </summary>
        public static Contact[] GetSortedContacts()
        {
            Contact[] result = m_allContacts.ToArray();
            Array.Sort(result, Contact.Comparer);
            return result;
        }

        /// <summary>
        /// Criteria shorter than 2 characters return nothing. Name matches, ignoring case, come
        /// first, then ID substring matches. Criteria starting with '0' are also tried with that 0
        /// replaced by 62, so "0812" also matches IDs containing "62812". Each contact appears only
        /// once.
        /// </summary>
        public static Contact[] FindContacts(string criteria)
        {
            List<Contact> result = new List<Contact>();

            if (criteria.Length >= 2)
            {
                FindContactsByName(result, criteria);

                if (criteria[0] == '0')
                    FindContactsById(result, "62" + criteria.Substring(1));

                FindContactsById(result, criteria);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Substring match on the ID; contacts already in the list are not added again.
        /// </summary>
        private static void FindContactsById(List<Contact> list, string id)
        {
            foreach (Contact item in m_allContacts)
                if (item.ID.IndexOf(id) >= 0 && list.IndexOf(item) < 0)
                    list.Add(item);
        }

        private static void FindContactsByName(List<Contact> list, string name)
        {
            foreach (Contact item in m_allContacts)
                if (!string.IsNullOrEmpty(item.Name) &&
                    item.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0 &&
                    list.IndexOf(item) < 0)
                    list.Add(item);
        }

        /// <summary>
        /// Adds the ID to the blocked store only once, then closes the conversation and flags the
        /// contact; nothing is sent to the server.
        /// </summary>
        public static void BlockContact(Contact contact)
        {
            if (!DataStorage.BlockedContacts.Contains(contact.ID))
                DataStorage.BlockedContacts.Add(contact.ID);

            contact.CloseConversation();
            contact.IsBlocked = true;
        }

        /// <summary>
        /// Acts only when the ID is blocked. The sync comes after IsBlocked is cleared because
        /// SyncContact skips blocked contacts.
        /// </summary>
        public static void UnblockContact(Contact contact)
        {
            int index = DataStorage.BlockedContacts.IndexOf(contact.ID);
            if (index >= 0)
            {
                DataStorage.BlockedContacts.RemoveAt(index);
                contact.IsBlocked = false;
                SyncContact(contact);
            }
        }

        /// <summary>
        /// Must run before any other member. BlockedContacts is opened before LoadOwner and
        /// LoadAllContactsInfo because LoadContactInfo reads it.
        /// </summary>
        public static void Initialize(string privateDataDir, string publicDataDir)
        {
            m_rootDB = privateDataDir;
            if (!Directory.Exists(privateDataDir))
                Directory.CreateDirectory(privateDataDir);

            m_publicDataDir = publicDataDir;
            if (!Directory.Exists(publicDataDir))
                Directory.CreateDirectory(publicDataDir);

            m_rootContactDB = Path.Combine(privateDataDir, "contacts");
            // The feed is loaded on first use from the folder set here.
            m_feed = null;
            Setting = new SettingDB(Path.Combine(privateDataDir, "setting"));
            BlockedContacts = new StringDB(Path.Combine(privateDataDir, "blockedContacts"), StringEncoder.UTF8);
            LoadOwner();
            LoadAllContactsInfo();
            InitializeChat();
        }

        #region Chat

        /// <summary>
        /// Incoming messages and status updates not yet handled elsewhere, each kept in its own
        /// file.
        /// </summary>
        internal static ChatMessageDB UnprocessedIncomingChat;
        internal static ChatStatusDB UnprocessedIncomingChatStatus;
        private static ChatMessageDB m_recentChat;

        public static int UnreadChatCount { get { return UnprocessedIncomingChat.Count; } }

        #region broadcast

        /// <summary>
        /// Sends to every listed contact, subject to the recipient checks in the overload below.
        /// </summary>
        public static void Broadcast(string message, Attachment attachment)
        {
            Broadcast(message, attachment, m_allContacts);
        }

        /// <summary>
        /// Builds one encrypted BROADCAST packet. It holds the message with a fixed prefix, the
        /// attachment's extension and bytes, or an empty string and empty bytes when there is no
        /// readable file, and then an ID and message ID pair for each recipient. The prefixed text
        /// is also saved as a chat in each recipient's conversation.
        /// </summary>
        public static void Broadcast(string message, Attachment attachment, List<Contact> target)
        {
            if (target.Count == 0)
                return;

            Serializer notification = new Serializer();
            message = string.IsNullOrEmpty(message) ? "🔊 Pesan Broadcast" : "🔊 Pesan Broadcast" + "\r\n\r\n" + message;
            notification.Add(message);

            if (attachment == null || attachment.FileName.Length == 0 || !File.Exists(attachment.FileName))
            {
                notification.Add(string.Empty);
                notification.Add(Util.EmptyBytes);
            }
            else
            {
                notification.Add(Path.GetExtension(attachment.FileName));
                notification.Add(File.ReadAllBytes(attachment.FileName));
            }

            foreach (Contact c in target)
            {
                // Skips null entries, contacts with IsServerPOS, inactive contacts and the owner,
                // so the packet can end up with no recipients.
                if (c == null ||
                    c.IsServerPOS ||
                    !c.IsActive ||
                    c.ID == Owner.ID)
                    continue;


                notification.Add(c.ID);
                // AddChat supplies the message ID that is paired with the contact ID. The
                // conversation is closed again right after.
                notification.Add(c.GetConversation().AddChat(message, attachment).MessageId);
                c.CloseConversation();
            }

            NSerializer buf = new NSerializer(TypeHeader.BROADCAST);
            buf.SecureAdd(notification, DataStorage.CryptoKey);
            Network.Enqueue(buf);
        }
        #endregion

        #region feed
        private static FeedDB m_feed;
        /// <summary>
        /// Opens feed.fdt once. Every call prunes items that failed to load or whose contact is no
        /// longer in the ID store, and finds the item with the earliest time. The loop runs
        /// backwards so RemoveAt never shifts an index still to be visited.
        /// </summary>
        private static FeedDB GetFeed(out Feed oldestItem)
        {
            FeedDB result = m_feed;
            if (result == null)
            {
                result = new FeedDB(Path.Combine(m_rootDB, "feed.fdt"));
                m_feed = result;
            }

            oldestItem = null;

            for (int i = result.Count; --i >= 0; )
            {
                Feed feed = result[i];
                if (feed == null || m_allContactsId.IndexOf(feed.Contact.ID) < 0)
                    result.RemoveAt(i);
                else if (oldestItem == null || feed.Time < oldestItem.Time)
                    oldestItem = feed;
            }

            return result;
        }

        /// <summary>
        /// Keeps the feed at 50 items. Below that the item is appended; at 50 or more it overwrites
        /// the earliest item in place. With 50 items, a new item replaces the one with the smallest
        /// Time.
        /// </summary>
        internal static void UpdateFeed(Feed item)
        {
            Feed oldestItem;
            FeedDB list = GetFeed(out oldestItem);

            if (list.Count < 50 || oldestItem == null)
                list.Add(item);
            else
                list[list.IndexOf(oldestItem)] = item;
        }

        /// <summary>
        /// Returns a pruned copy ordered by Feed.CompareTimeReverse.
        /// </summary>
        public static Feed[] GetSortedFeed()
        {
            Feed oldestItem;
            Feed[] result = GetFeed(out oldestItem).GetList().ToArray();
            Array.Sort(result, Feed.CompareTimeReverse);
            return result;
        }
        #endregion

        /// <summary>
        /// Returns false when no owner or key is loaded. True means only that the LOGIN packet was
        /// queued; the outcome comes back through SetLoginResult. The packet holds the owner ID, a
        /// fixed byte, the ID encrypted with the key, and a fixed int.
        /// </summary>
        public static bool Login()
        {
            if (Owner == null || CryptoKey == null)
                return false;

            NSerializer buf = new NSerializer(TypeHeader.LOGIN);
            buf.Add(Owner.ID);
            buf.Add((byte)15);
            buf.SecureAdd(StringEncoder.UTF8.GetBytes(Owner.ID), CryptoKey);
            buf.Add(2);
            Network.Enqueue(buf);
            return true;
        }

        /// <summary>
        /// Last status passed to OnLogin, so a repeat of the same status does not raise the hook
        /// again.
        /// </summary>
        private static LoginStatus m_lastLoginStatus;

        /// <summary>
        /// A moved-account or banned status wipes the saved owner and ends the process, so nothing
        /// after that runs; the banned case first shows an error popup. On either success status
        /// the network service starts and a contact sync is attempted. SyncAllContact may skip that
        /// sync if one ran within the last two minutes.
        /// </summary>
        internal static void SetLoginResult(LoginStatus status)
        {
            if (status == LoginStatus.FAIL_ACCOUNT_HAS_BEEN_MOVED_TO_ANOTHER_DEVICE)
            {
                LoginFailForceResetApp();
            }
            else if (status == LoginStatus.FAIL_ACCOUNT_HAS_BEEN_BANNED)
            {
                Popup.Error("Akun Anda dikunci sementara karena terdeteksi adanya aktivitas tidak wajar.");
                LoginFailForceResetApp();
            }
            else
            {
                if (m_lastLoginStatus != status)
                {
                    m_lastLoginStatus = status;
                    if (OnLogin != null)
                        OnLogin(status);
                }
            }

            if (status == LoginStatus.SUCCESS || status == LoginStatus.SUCCESS_BUT_OBSOLETE)
            {
                Network.StartService();
                DataStorage.SyncAllContact();
            }
        }

        /// <summary>
        /// Deletes the owner and crypto files and clears both in memory before exiting with code 0,
        /// so LoadOwner leaves Owner null on the next start.
        /// </summary>
        internal static void LoginFailForceResetApp()
        {
            string fileOwner = Path.Combine(m_rootDB, "owner");
            string fileCrypto = Path.Combine(m_rootDB, "crypto");

            if (File.Exists(fileOwner)) File.Delete(fileOwner);
            if (File.Exists(fileCrypto)) File.Delete(fileCrypto);

            Owner = null;
            CryptoKey = null;

            System.Environment.Exit(0);
        }

        #endregion

        /// <summary>
        /// Leaves Owner and CryptoKey null unless both files exist, the ID has at least 6
        /// characters, the key file is 36 or 40 bytes, and the owner's contact folder exists. A
        /// 40-byte file holds an int in its first 4 bytes and the key in the other 36. A 36-byte
        /// file is the key alone and is rewritten in the 40-byte layout.
        /// </summary>
        private static unsafe void LoadOwner()
        {
            DataStorage.Owner = null;
            DataStorage.CryptoKey = null;

            string fileOwner = Path.Combine(m_rootDB, "owner");
            if (!File.Exists(fileOwner))
                return;

            string fileCrypto = Path.Combine(m_rootDB, "crypto");
            if (!File.Exists(fileCrypto))
                return;

            string ownerID = StringEncoder.UTF8.GetString(File.ReadAllBytes(fileOwner));
            if (ownerID.Length < 6)
                return;

            byte[] cryptoKey = File.ReadAllBytes(fileCrypto);

            if (cryptoKey.Length == 40)
            {
                int hwpass;
                fixed (byte* ptr = cryptoKey) { hwpass = *(int*)ptr; }
                byte[] temp = new byte[36];
                Array.Copy(cryptoKey, 4, temp, 0, 36);
                cryptoKey = temp;
            }
            else if (cryptoKey.Length == 36)
                SaveKeyNewFormat(cryptoKey);
            else
                return;

            Contact contact = LoadContactInfo(ownerID);
            if (contact != null)
            {
                DataStorage.Owner = contact;
                DataStorage.CryptoKey = cryptoKey;
            }
        }

        /// <summary>
        /// Creates the owner's folder and info file, writes the ID and key files, then sets Owner
        /// and CryptoKey; the owner is not added to m_allContacts.
        /// </summary>
        public static void SaveOwner(string ownerID, byte[] cryptoKey)
        {
            Contact contact = new Contact(ownerID);

            PrepareContactDirectory(contact);
            SaveContactInfo(contact);
            File.WriteAllBytes(Path.Combine(m_rootDB, "owner"), StringEncoder.UTF8.GetBytes(ownerID));
            SaveKeyNewFormat(cryptoKey);

            DataStorage.Owner = contact;
            DataStorage.CryptoKey = cryptoKey;
        }

        /// <summary>
        /// Writes Util.HwUniqueId as an int at bytes 0 to 3 in the machine's byte order, then 36
        /// key bytes. cryptoKey needs at least 36 bytes, or Array.Copy throws.
        /// </summary>
        private static unsafe void SaveKeyNewFormat(byte[] cryptoKey)
        {
            int hwpass = Util.HwUniqueId;
            byte[] buffer = new byte[40];
            Array.Copy(cryptoKey, 0, buffer, 4, 36);
            fixed (byte* ptr = buffer) { *(int*)ptr = hwpass; }
            File.WriteAllBytes(Path.Combine(m_rootDB, "crypto"), buffer);
        }

        /// <summary>
        /// Queues the owner's current status text; Owner must be set.
        /// </summary>
        public static void UploadOwnerStatus()
        {
            NSerializer buf = new NSerializer(TypeHeader.NOTIFICATION);
            buf.Add((byte)Notification.USER_UPDATE_STATUS);
            buf.Add(DataStorage.Owner.Status);
            Network.Enqueue(buf);
        }

        /// <summary>
        /// An owner without a picture sends empty bytes.
        /// </summary>
        public static void UploadOwnerDP()
        {
            NSerializer buf = new NSerializer(TypeHeader.NOTIFICATION);
            buf.Add((byte)Notification.USER_UPDATE_DP);
            buf.Add(DataStorage.Owner.DP == null ? Util.EmptyBytes : DataStorage.Owner.DP.Data);
            Network.Enqueue(buf);
        }

        #region Recent chat
        /// <summary>
        /// Opens the recent-chat, unprocessed-chat and unprocessed-status stores; Initialize calls
        /// this last.
        /// </summary>
        private static void InitializeChat()
        {
            m_recentChat = new ChatMessageDB(Path.Combine(m_rootDB, "recent.fdt"));
            UnprocessedIncomingChat = new ChatMessageDB(Path.Combine(m_rootDB, "unchat.fdt"));
            UnprocessedIncomingChatStatus = new ChatStatusDB(Path.Combine(m_rootDB, "unchats.fdt"));
        }

        /// <summary>
        /// Keeps one entry per contact ID. An existing entry is replaced in place by this chat
        /// whatever its time; otherwise the chat is appended.
        /// </summary>
        public static void UpdateRecentChat(ChatMessage chat)
        {
            string id = chat.Contact.ID;
            ChatMessageDB result = m_recentChat;

            for (int i = 0; i < result.Count; i++)
            {
                if (string.Equals(result[i].Contact.ID, id))
                {
                    result[i] = chat;
                    return;
                }
            }

            result.Add(chat);
        }

        public static ChatMessage GetRecentChat(Contact contact)
        {
            ChatMessageDB list = m_recentChat;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Contact.ID == contact.ID)
                {
                    return list[i];
                }
            }
            return null;
        }

        public static void ClearRecentChat(Contact contact)
        {
            ChatMessage target = GetRecentChat(contact);
            if (target != null)
                m_recentChat.Remove(target);
        }

        /// <summary>
        /// Removes, from the store itself, entries that are null, belong to a contact no longer in
        /// the ID store, or belong to a blocked contact. It then returns a copy ordered by
        /// ChatMessage.CompareTimeReverse.
        /// </summary>
        public static ChatMessage[] GetSortedRecentChats()
        {
            ChatMessageDB result = m_recentChat;
            for (int i = result.Count; --i >= 0; )
            {
                ChatMessage chat = result[i];
                if (chat == null || m_allContactsId.IndexOf(chat.Contact.ID) < 0 || chat.Contact.IsBlocked)
                    result.RemoveAt(i);
            }

            ChatMessage[] sortedResult = result.GetList().ToArray();
            Array.Sort(sortedResult, ChatMessage.CompareTimeReverse);
            return sortedResult;
        }

        #endregion

        #region Listener
        /// <summary>
        /// Drops a pending incoming message by ID. If it was also that contact's recent-chat entry,
        /// the entry is cleared and OnUnprocessedIncomingChat is raised with null, so listeners
        /// must accept null.
        /// </summary>
        internal static void RemoveCanceledMessage(int messageId)
        {
            int index = UnprocessedIncomingChat.FindChatIndex(messageId);
            if (index < 0)
                return;

            ChatMessage chat = UnprocessedIncomingChat[index];
            UnprocessedIncomingChat.RemoveAt(index);

            ChatMessage recent = DataStorage.GetRecentChat(chat.Contact);
            if (recent != null && recent.MessageId == messageId)
            {
                DataStorage.ClearRecentChat(chat.Contact);
                if (OnUnprocessedIncomingChat != null)
                    OnUnprocessedIncomingChat(null);
            }
        }

        /// <summary>
        /// The message is stored before the hook is raised, so listeners already see it counted in
        /// UnreadChatCount.
        /// </summary>
        internal static void AddUnprocessedIncomingChat(ChatMessage chat)
        {
            UnprocessedIncomingChat.Add(chat);

            if (OnUnprocessedIncomingChat != null)
                OnUnprocessedIncomingChat(chat);
        }
        #endregion

        #region Contact synchronization
        /// <summary>
        /// Environment.TickCount at the last full sync; 0 means no sync has run yet.
        /// </summary>
        private static int m_lastSyncContact;

        /// <summary>
        /// Appends one entry of ID, status and picture hash, using 0 when there is no picture;
        /// blocked contacts add nothing.
        /// </summary>
        private static void SyncContact(Contact contact, NSerializer buf)
        {
            if (contact.IsBlocked)
                return;

            buf.Add(contact.ID);
            buf.Add(contact.Status);
            buf.Add(contact.DP == null ? 0 : contact.DP.Hash);
        }

        /// <summary>
        /// Sends one CONTACT_SYNC packet for all contacts, at most once per 120000 ms. With default
        /// unchecked int arithmetic, the subtraction stays correct across TickCount wraparound. A
        /// last sync at 10000 and a current value of 100000 give 90000, so it returns. An empty
        /// list returns before the time is recorded.
        /// </summary>
        public static void SyncAllContact()
        {
            List<Contact> list = m_allContacts;
            if (list.Count == 0) return;

            int current = Environment.TickCount;
            if (m_lastSyncContact != 0 && current - m_lastSyncContact < 120000)
                return;
            m_lastSyncContact = current;

            NSerializer buf = new NSerializer(TypeHeader.CONTACT_SYNC);
            for (int i = 0; i < list.Count; i++)
                SyncContact(list[i], buf);
            Network.Enqueue(buf);
        }

        /// <summary>
        /// Blocked contacts are skipped before a packet is built, so no empty single-contact packet
        /// is queued.
        /// </summary>
        public static void SyncContact(Contact contact)
        {
            if (contact.IsBlocked)
                return;

            NSerializer buf = new NSerializer(TypeHeader.CONTACT_SYNC);
            SyncContact(contact, buf);
            Network.Enqueue(buf);
        }
        #endregion
    }
}
