/*
 * Carries packets between the client and the chat server over one TCP connection at a time.
 * Callers queue packets with Enqueue, and a single background sender thread drains the queue in
 * order, connecting on demand. A reader thread per connection reads frames, and Dispatch routes
 * each one by its header byte to DataStorage, Conversation and contacts. POS requests also sit in
 * m_waiting until ReceivePos matches a reply or CheckTimeOut expires them. m_lock guards the
 * connection fields; the lock on m_queue guards both lists and wakes the sender.
 */
namespace ChatAPI
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// The client end of the wire to the chat server, whose address comes from the program's
    /// settings (ServerHost, ServerPort). A packet is an int length, then its bytes.
    /// </summary>
    public static class Network
    {
        private class Item
        {
            public NSerializer Buffer;
            /// <summary>
            /// Null for packets that are not POS requests; only items with a State enter m_waiting.
            /// </summary>
            public PosType State;
            public IProgress Progress;
            /// <summary>
            /// Environment.TickCount at which a waiting POS request expires, compared by
            /// subtraction in CheckTimeOut.
            /// </summary>
            public int Deadline;
        }

        private static readonly object m_lock = new object();
        private static TcpClient m_client;
        private static NetworkStream m_stream;

        private static readonly List<Item> m_queue = new List<Item>();
        /// <summary>
        /// POS requests waiting for their reply, until their deadline.
        /// </summary>
        private static readonly List<Item> m_waiting = new List<Item>();
        private static Thread m_sender;
        private static bool m_serviceStarted;

        /// <summary>
        /// True from a successful Connect until Drop clears the stream.
        /// </summary>
        public static bool IsOnline
        {
            get { return m_stream != null; }
        }

        /// <summary>
        /// Opens the connection when there is none; once the service runs, a new connection logs
        /// in again.
        /// </summary>
        public static void Connect()
        {
            NetworkStream stream;
            lock (m_lock)
            {
                // A caller that finds a connection open does nothing, so both the sender loop and
                // the service thread can call this freely.
                if (m_stream != null)
                    return;

                string host = ConfigurationManager.AppSettings["ServerHost"] ?? "127.0.0.1";
                int port = int.Parse(ConfigurationManager.AppSettings["ServerPort"] ?? "7707");
                TcpClient client = new TcpClient();
                try
                {
                    client.Connect(host, port);
                }
                catch (SocketException)
                {
                    // On failure the fields stay null, so IsOnline stays false and the caller
                    // retries on its next pass.
                    client.Close();
                    return;
                }

                m_client = client;
                m_stream = stream = client.GetStream();
            }

            // The reader gets this connection's stream rather than the field, so when it ends it
            // drops only its own connection; it is started after m_lock is released.
            Util.StartThread(delegate { Receive(stream); });

            if (m_serviceStarted)
                DataStorage.Login();
        }

        public static void Close()
        {
            Drop(m_stream);
        }

        /// <summary>
        /// Closes the connection only while it is still the given one.
        /// </summary>
        private static void Drop(NetworkStream stream)
        {
            lock (m_lock)
            {
                // A reader or sender failing on an old stream after a reconnect finds that it
                // differs from m_stream and leaves the new connection open.
                if (stream == null || stream != m_stream)
                    return;
                m_client.Close();
                m_client = null;
                m_stream = null;
            }
        }

        internal static void WriteFrame(Stream stream, byte[] data, IProgress progress)
        {
            // Locking the stream keeps two writers from interleaving the bytes of their frames.
            lock (stream)
            {
                stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                for (int sent = 0; sent < data.Length; )
                {
                    // Chunks of at most 64 KiB let progress hear after each write: a 150000-byte
                    // packet reports 65536, then 131072, then 150000, each out of 150000.
                    int count = Math.Min(65536, data.Length - sent);
                    stream.Write(data, sent, count);
                    sent += count;
                    if (progress != null)
                        progress.SetProgress(true, sent, data.Length);
                }
            }
        }

        /// <summary>
        /// Null once the stream has ended.
        /// </summary>
        internal static byte[] ReadFrame(Stream stream)
        {
            byte[] length = ReadFully(stream, 4);
            // A zero length gives an empty array; a stream that ends inside the length or inside
            // the body gives null.
            return length == null ? null : ReadFully(stream, BitConverter.ToInt32(length, 0));
        }

        private static byte[] ReadFully(Stream stream, int count)
        {
            byte[] result = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(result, read, count - read);
                // Read returns 0 at the end of the stream, so a frame that is cut short comes back
                // as null rather than as a partial array.
                if (n <= 0)
                    return null;
            }
            return result;
        }

        /// <summary>
        /// Sends at once on the open connection. On failure the connection closes and progress
        /// hears of it.
        /// </summary>
        public static bool Transmit(NSerializer buf, IProgress progress)
        {
            // Read once, so a Drop on another thread cannot null the stream between the check and
            // the write.
            NetworkStream stream = m_stream;
            byte[] data = buf.ToArray();
            if (stream != null)
            {
                try
                {
                    WriteFrame(stream, data, progress);
                    return true;
                }
                catch (IOException)
                {
                    Drop(stream);
                }
                catch (ObjectDisposedException)
                {
                    Drop(stream);
                }
            }

            // Reached when offline or when the write failed; a ChatMessage progress then marks its
            // chat CHAT_SEND_FAIL.
            if (progress != null)
                progress.SetProgress(false, 0, data.Length);
            return false;
        }

        public static void Enqueue(NSerializer buf)
        {
            Enqueue(buf, 0, null, null);
        }

        /// <summary>
        /// Queued packets go in order while connected, a login first. A POS request (a PosType
        /// state) is answered through its contact's HandlePos, with null when no reply comes
        /// within timeOut milliseconds.
        /// </summary>
        public static void Enqueue(NSerializer buf, int timeOut, object state, IProgress progress)
        {
            // The deadline matters only for POS items; a POS item with timeOut 0 is already due at
            // the next CheckTimeOut.
            Item item = new Item { Buffer = buf, State = state as PosType, Progress = progress, Deadline = Environment.TickCount + timeOut };
            lock (m_queue)
            {
                // A login jumps ahead of everything already queued, so after a reconnect the
                // server receives it before the packets waiting behind it.
                if (buf.Header == TypeHeader.LOGIN)
                    m_queue.Insert(0, item);
                else
                    m_queue.Add(item);

                if (item.State != null)
                    m_waiting.Add(item);

                // The sender thread is created once, for the first packet, and runs as a
                // background thread for the rest of the process.
                if (m_sender == null)
                {
                    m_sender = new Thread(SendLoop) { IsBackground = true };
                    m_sender.Start();
                }
                // Wakes the sender if it is waiting on an empty queue.
                Monitor.PulseAll(m_queue);
            }
        }

        private static void SendLoop()
        {
            while (true)
            {
                // Runs on every pass, including the 500 ms idle waits, so expired POS requests are
                // answered even when nothing is being sent.
                CheckTimeOut();

                lock (m_queue)
                {
                    if (m_queue.Count == 0)
                    {
                        Monitor.Wait(m_queue, 500);
                        continue;
                    }
                }

                // The loop connects only when there is something to send.
                if (!IsOnline)
                    Connect();
                if (!IsOnline)
                {
                    // While offline, the queued chats fail at once, other packets stay queued, and
                    // the loop retries every 500 ms.
                    FailChats();
                    Thread.Sleep(500);
                    continue;
                }

                Item item;
                lock (m_queue)
                {
                    item = m_queue[0];
                    m_queue.RemoveAt(0);
                }

                // A POS request is reported to its contact only after it has actually gone out;
                // its reply or its time-out comes later.
                if (Transmit(item.Buffer, item.Progress) && item.State != null)
                    item.State.Contact.NotifyPosSent(item.State.Type);
            }
        }

        /// <summary>
        /// With the server out of reach, the queued chats (the packets that report to a progress)
        /// fail at once, so they can be resent; the rest wait for the connection.
        /// </summary>
        private static void FailChats()
        {
            List<Item> failed;
            lock (m_queue)
            {
                // Only items that report to a progress are failed; packets queued without one stay
                // until the connection returns.
                failed = m_queue.FindAll(delegate(Item item) { return item.Progress != null; });
                m_queue.RemoveAll(failed.Contains);
            }

            // SetProgress runs outside the queue lock, since it can raise chat status and progress
            // handlers.
            foreach (Item item in failed)
                item.Progress.SetProgress(false, 0, 0);
        }

        /// <summary>
        /// Takes the packet that reports to progress out of the queue before it goes; false when
        /// none is queued.
        /// </summary>
        public static bool Cancel(IProgress progress)
        {
            lock (m_queue)
                return m_queue.RemoveAll(delegate(Item item) { return item.Progress == progress; }) > 0;
        }

        private static void CheckTimeOut()
        {
            List<Item> expired = new List<Item>();
            lock (m_queue)
            {
                int now = Environment.TickCount;
                // Walks backwards so that RemoveAt does not skip the item after the one removed.
                for (int i = m_waiting.Count; --i >= 0; )
                {
                    Item item = m_waiting[i];
                    // Subtraction keeps the test right when TickCount wraps. With unchecked int
                    // arithmetic, a deadline of int.MaxValue - 10 and a now of int.MinValue + 5
                    // give 16, so the item has expired.
                    if (now - item.Deadline >= 0)
                    {
                        expired.Add(item);
                        m_waiting.RemoveAt(i);
                        // An expired request that is still queued is never sent.
                        m_queue.Remove(item);
                    }
                }
            }

            // Null tells the contact that no reply came; these calls run after the lock is
            // released.
            foreach (Item item in expired)
                item.State.Contact.HandlePos(item.State.Type, null);
        }

        /// <summary>
        /// After the first login: keeps the connection up, logging in again after a reconnect,
        /// and asks for the contacts' last activity each minute.
        /// </summary>
        public static void StartService()
        {
            // Only the first call starts the thread; later calls return at once.
            if (m_serviceStarted)
                return;
            m_serviceStarted = true;

            Util.StartThread(delegate
            {
                for (int tick = 0; ; tick++)
                {
                    Thread.Sleep(3000);
                    if (!IsOnline)
                        Connect();
                    // Each pass sleeps 3 seconds, so every 20th pass falls once a minute; tick 0
                    // asks right after the first sleep.
                    if (tick % 20 == 0)
                        RequestFriendsLastActivity();
                }
            });
        }

        public static void RequestFriendsLastActivity()
        {
            NSerializer buf = new NSerializer(TypeHeader.LAST_ACTIVITY);
            // One packet carries every contact ID; the reply, a list of ID and time pairs, is
            // handled in Dispatch.
            foreach (Contact contact in DataStorage.GetSortedContacts())
                buf.Add(contact.ID);
            Enqueue(buf);
        }

        private static void Receive(NetworkStream stream)
        {
            try
            {
                byte[] packet;
                // Reads until the server closes the stream; an IOException or a disposed stream,
                // as when Drop closes the client, also ends the loop.
                while ((packet = ReadFrame(stream)) != null)
                    Dispatch(new Deserializer(packet));
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }

            // Drops only this stream, so a newer connection is left untouched.
            Drop(stream);
        }

        private static void Dispatch(Deserializer buf)
        {
            byte header = 0;
            // The first byte is the TypeHeader; any header not listed below is ignored.
            buf.Extract(ref header);

            switch ((TypeHeader)header)
            {
                case TypeHeader.ACTIVATION:
                {
                    byte[] key = null;
                    buf.Extract(ref key);
                    DataStorage.SetActivationResult(Util.GuardValue(key));
                } break;
                case TypeHeader.LOGIN:
                {
                    byte status = 0;
                    if (buf.Extract(ref status))
                        DataStorage.SetLoginResult((LoginStatus)status);
                } break;
                case TypeHeader.CHAT:
                    ReceiveChat(buf);
                    break;
                case TypeHeader.NOTIFICATION:
                    ReceiveNotification(buf);
                    break;
                case TypeHeader.LAST_ACTIVITY:
                {
                    string id = null;
                    DateTime time = default(DateTime);
                    // Pairs are read until the packet runs out, and IDs of contacts not in
                    // DataStorage are skipped.
                    while (buf.Extract(ref id) && buf.Extract(ref time))
                    {
                        Contact contact = DataStorage.FindContact(id);
                        if (contact == null)
                            continue;
                        contact.LastActivity = time;
                        if (DataStorage.OnLastActivity != null)
                            DataStorage.OnLastActivity(contact);
                    }
                } break;
                case TypeHeader.CONTACT_SYNC:
                {
                    string id = null, status = null;
                    byte[] dp = null;
                    // Each entry is an ID, a status and the picture's bytes; an empty picture
                    // clears the contact's DP.
                    while (buf.Extract(ref id) && buf.Extract(ref status) && buf.Extract(ref dp))
                    {
                        Contact contact = DataStorage.FindContact(id);
                        if (contact == null)
                            continue;
                        contact.Status = status;
                        contact.DP = dp.Length == 0 ? null : new ImageData(dp);
                        DataStorage.SaveContactInfo(contact);
                    }
                } break;
                case TypeHeader.POS:
                    ReceivePos(buf);
                    break;
            }
        }

        /// <summary>
        /// Answered CHAT_DELIVERED; the chat goes to its conversation when that is on screen, else
        /// to the unread list. A blocked contact's chat is dropped unanswered.
        /// </summary>
        private static void ReceiveChat(Deserializer buf)
        {
            string from = null, message = null;
            int messageId = 0;
            byte type = 0;
            // The fields come in this order; a packet cut short at any of them is dropped without
            // a reply.
            if (!buf.Extract(ref from) || !buf.Extract(ref messageId) || !buf.Extract(ref type) || !buf.Extract(ref message))
                return;
            Attachment attachment = Attachment.Deserialize(buf);
            DateTime time = default(DateTime);
            if (!buf.Extract(ref time))
                return;

            Contact contact = DataStorage.AddContactAuto(from);
            if (contact.IsBlocked)
                return;
            ChatMessage chat = new ChatMessage(contact, (ChatMessage.TypeChat)type, messageId, message, attachment, time,
                                               Notification.CHAT_DELIVERED, ChatMessage.TypeDirection.IN);
            // Delivery is confirmed and the recent chat updated before the chat is placed,
            // wherever it then goes.
            new ChatStatus(Notification.CHAT_DELIVERED, messageId).TransmitTo(contact);
            DataStorage.UpdateRecentChat(chat);

            Conversation current = Conversation.CurrentConversation;
            // Compared by ID, so the chat joins the open conversation only when that conversation
            // is with the sender.
            if (current != null && current.Parent.ID == contact.ID)
                current.Receive(chat);
            else
                DataStorage.AddUnprocessedIncomingChat(chat);
        }

        private static void ReceiveNotification(Deserializer buf)
        {
            byte type = 0;
            string id = null;
            if (!buf.Extract(ref type) || !buf.Extract(ref id))
                return;

            // Notifications about contacts not in DataStorage are ignored.
            Contact contact = DataStorage.FindContact(id);
            if (contact == null)
                return;

            Feed feed = null;
            switch ((Notification)type)
            {
                case Notification.USER_UPDATE_STATUS:
                {
                    string status = null;
                    if (!buf.Extract(ref status))
                        return;
                    contact.Status = status;
                    feed = new Feed(contact, DateTime.Now, Notification.USER_UPDATE_STATUS, status, null);
                } break;
                case Notification.USER_UPDATE_DP:
                {
                    byte[] dp = null;
                    if (!buf.Extract(ref dp))
                        return;
                    contact.DP = dp.Length == 0 ? null : new ImageData(dp);
                    // An empty picture clears the DP but posts no feed.
                    if (contact.DP != null)
                        feed = new Feed(contact, DateTime.Now, Notification.USER_UPDATE_DP, null, contact.DP);
                } break;
                // Every other type is taken as a chat status carrying a message ID; this branch
                // returns before the contact is saved, since it changes nothing on the contact.
                default:
                {
                    int messageId = 0;
                    if (buf.Extract(ref messageId))
                        Conversation.SetChatStatus(contact, new ChatStatus((Notification)type, messageId));
                } return;
            }

            DataStorage.SaveContactInfo(contact);
            if (feed != null)
            {
                DataStorage.UpdateFeed(feed);
                if (DataStorage.OnFeed != null)
                    DataStorage.OnFeed(feed);
            }
        }

        private static void ReceivePos(Deserializer buf)
        {
            string id = null;
            byte type = 0;
            if (!buf.Extract(ref id) || !buf.Extract(ref type))
                return;

            Contact contact = DataStorage.FindContact(id);
            lock (m_queue)
            {
                // Takes the first waiting request with the same contact ID and type and removes
                // it, so CheckTimeOut will not also answer it with null.
                int index = m_waiting.FindIndex(delegate(Item item) { return item.State.Contact.ID == id && item.State.Type == type; });
                if (index >= 0)
                {
                    // The reply goes to the contact object the request was made with, in place of
                    // the lookup result, which may be null.
                    contact = m_waiting[index].State.Contact;
                    m_waiting.RemoveAt(index);
                }
            }

            // A reply with no waiting request still reaches a known contact; one that matches no
            // request and no known contact is dropped.
            if (contact != null)
                contact.HandlePos(type, buf);
        }
    }
}
