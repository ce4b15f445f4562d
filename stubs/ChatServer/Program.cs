// A stand-in for the chat server that welsalor talks to, written for this project. It speaks
// ChatAPI's own wire format on 127.0.0.1, prints activation codes instead of sending an SMS, and
// plays every POS contact (the POS/billing service and the train vendor, see Pos.cs).
namespace ChatServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Threading;
    using ChatAPI;

    internal static class Program
    {
        /// <summary>
        /// ChatServer.exe [port] [state folder]: the port defaults to 7707; without a folder the
        /// state lives in memory only.
        /// </summary>
        private static void Main(string[] args)
        {
            int port = 7707;
            string dir = null;
            foreach (string arg in args)
            {
                int number;
                if (int.TryParse(arg, out number))
                    port = number;
                else
                    dir = arg;
            }

            Server server = new Server();
            server.Start(port, dir);
            Console.CancelKeyPress += delegate { server.Stop(); };
            Console.WriteLine("ChatServer on 127.0.0.1:" + port + (dir == null ? ", state in memory" : ", state in " + dir));
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [Serializable]
    internal class User
    {
        /// <summary>
        /// Every key given at activation; only the last one logs in.
        /// </summary>
        public readonly List<byte[]> Keys = new List<byte[]>();
        public string Code;
        public string Status;
        public byte[] Picture;
        /// <summary>
        /// IDs this user synced as contacts: their profile changes go to this user.
        /// </summary>
        public readonly HashSet<string> Synced = new HashSet<string>();
        /// <summary>
        /// Packets waiting for the user to log in.
        /// </summary>
        public readonly List<byte[]> Held = new List<byte[]>();
        public DateTime LastSeen;
    }

    [Serializable]
    internal partial class State
    {
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public int LastMessageId;
    }

    /// <summary>
    /// Serves each connection on its own thread; every packet is handled under one lock. With a
    /// state folder, the state is saved there every two seconds after a change, and on Stop.
    /// </summary>
    public partial class Server
    {
        private class Session
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public string UserId;
        }

        private readonly object m_lock = new object();
        private readonly List<Session> m_sessions = new List<Session>();
        /// <summary>
        /// The logged-in session of each user online.
        /// </summary>
        private readonly Dictionary<string, Session> m_online = new Dictionary<string, Session>();
        private readonly Random m_random = new Random();
        private TcpListener m_listener;
        private State m_state;
        private string m_file;
        private bool m_dirty;
        private Timer m_saver;

        public void Start(int port, string stateDir)
        {
            m_state = new State();
            if (stateDir != null)
            {
                Directory.CreateDirectory(stateDir);
                m_file = Path.Combine(stateDir, "state.bin");
                if (File.Exists(m_file))
                    using (FileStream s = File.OpenRead(m_file))
                        m_state = (State)new BinaryFormatter().Deserialize(s);
                m_saver = new Timer(delegate { Save(); }, null, 2000, 2000);
            }

            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            m_listener.Start();
            Util.StartThread(Accept);
        }

        public void Stop()
        {
            m_listener.Stop();
            if (m_saver != null)
                m_saver.Dispose();
            lock (m_lock)
                foreach (Session session in m_sessions)
                    session.Client.Close();
            Save();
        }

        private void Save()
        {
            lock (m_lock)
            {
                if (m_file == null || !m_dirty)
                    return;
                using (FileStream s = File.Create(m_file))
                    new BinaryFormatter().Serialize(s, m_state);
                m_dirty = false;
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    Util.StartThread(delegate { Serve(client); });
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            Session session = new Session { Client = client, Stream = client.GetStream() };
            lock (m_lock)
                m_sessions.Add(session);
            try
            {
                byte[] packet;
                while ((packet = Network.ReadFrame(session.Stream)) != null)
                {
                    lock (m_lock)
                    {
                        try
                        {
                            Handle(session, new Deserializer(packet));
                        }
                        catch (Exception e)
                        {
                            // A packet the stand-in cannot read is dropped; the server goes on.
                            Console.WriteLine("packet dropped: " + e.Message);
                        }
                        m_dirty = true;
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }

            lock (m_lock)
            {
                m_sessions.Remove(session);
                Session current;
                if (session.UserId != null && m_online.TryGetValue(session.UserId, out current) && current == session)
                {
                    m_online.Remove(session.UserId);
                    m_state.Users[session.UserId].LastSeen = DateTime.Now;
                    m_dirty = true;
                }
            }
            client.Close();
        }

        private void Handle(Session session, Deserializer buf)
        {
            byte header = 0;
            buf.Extract(ref header);
            switch ((TypeHeader)header)
            {
                case TypeHeader.ACTIVATION:
                    Activation(session, buf);
                    return;
                case TypeHeader.LOGIN:
                    Login(session, buf);
                    return;
            }

            // Everything else needs a logged-in user.
            if (session.UserId == null)
                return;
            User user = m_state.Users[session.UserId];
            user.LastSeen = DateTime.Now;

            switch ((TypeHeader)header)
            {
                case TypeHeader.CHAT:
                    Chat(session, buf);
                    break;
                case TypeHeader.BROADCAST:
                    Broadcast(session, user, buf);
                    break;
                case TypeHeader.NOTIFICATION:
                    ReceiveNotification(session, user, buf);
                    break;
                case TypeHeader.LAST_ACTIVITY:
                    LastActivity(session, buf);
                    break;
                case TypeHeader.CONTACT_SYNC:
                    ContactSync(session, user, buf);
                    break;
                case TypeHeader.POS:
                    HandlePos(session, buf);
                    break;
            }
        }

        private User GetUser(string id)
        {
            User user;
            if (!m_state.Users.TryGetValue(id, out user))
                m_state.Users[id] = user = new User();
            return user;
        }

        /// <summary>
        /// A user that has activated, or null.
        /// </summary>
        private User KnownUser(string id)
        {
            User user;
            return m_state.Users.TryGetValue(id, out user) && user.Keys.Count > 0 ? user : null;
        }

        private static bool Write(Session session, byte[] data)
        {
            try
            {
                Network.WriteFrame(session.Stream, data, null);
                return true;
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            return false;
        }

        private static void Reply(Session session, NSerializer buf)
        {
            Write(session, buf.ToArray());
        }

        /// <summary>
        /// To the user's session when online, else held until the user logs in. POS contacts
        /// are played here and take nothing.
        /// </summary>
        private void Send(string userId, NSerializer buf)
        {
            if (new Contact(userId).IsServerPOS)
                return;
            byte[] data = buf.ToArray();
            Session session;
            if (!m_online.TryGetValue(userId, out session) || !Write(session, data))
                GetUser(userId).Held.Add(data);
        }

        /// <summary>
        /// Type 0 asks for a code, which goes to this program's output (the SMS gateway's
        /// stand-in); type 1 submits it and gets a new key, or an empty one when the code is not
        /// the last one made for that ID. A new user starts with a default status.
        /// </summary>
        private void Activation(Session session, Deserializer buf)
        {
            string id = null, code = null;
            byte type = 0;
            if (!buf.Extract(ref id) || !buf.Extract(ref type))
                return;
            id = id.ToLower();

            if (type == 0)
            {
                if (id.Length == 0)
                    return;
                GetUser(id).Code = code = m_random.Next(1000000).ToString("000000");
                Console.WriteLine("code for " + id + ": " + code);
                Console.Out.Flush();
                return;
            }

            buf.Extract(ref code);
            byte[] key = Util.EmptyBytes;
            User user;
            if (id.Length > 0 && m_state.Users.TryGetValue(id, out user) && user.Code != null && user.Code == code)
            {
                key = new byte[36];
                m_random.NextBytes(key);
                user.Keys.Add(key);
                user.Code = null;
                // A user with a status counts as active, so broadcasts reach a new user too.
                if (string.IsNullOrEmpty(user.Status))
                    user.Status = "Tersedia";
            }

            NSerializer reply = new NSerializer(TypeHeader.ACTIVATION);
            reply.Add(key);
            Reply(session, reply);
        }

        /// <summary>
        /// Only the user's latest key reads the block. An older key (the account was activated
        /// again on another device), an unknown user or an unreadable block get
        /// FAIL_ACCOUNT_HAS_BEEN_MOVED_TO_ANOTHER_DEVICE. After success the connection is the
        /// user's and the held packets go out.
        /// </summary>
        private void Login(Session session, Deserializer buf)
        {
            string id = null;
            byte version = 0;
            byte[] plain = null;
            if (!buf.Extract(ref id) || !buf.Extract(ref version))
                return;
            User user = KnownUser(id);
            bool success = user != null && buf.ExtractSecure(ref plain, user.Keys[user.Keys.Count - 1]) &&
                           StringEncoder.UTF8.GetString(plain) == id;

            NSerializer reply = new NSerializer(TypeHeader.LOGIN);
            reply.Add((byte)(success ? LoginStatus.SUCCESS : LoginStatus.FAIL_ACCOUNT_HAS_BEEN_MOVED_TO_ANOTHER_DEVICE));
            Reply(session, reply);
            if (!success)
                return;

            if (session.UserId != null)
                m_online.Remove(session.UserId);
            Session old;
            if (m_online.TryGetValue(id, out old))
                old.Client.Close();
            session.UserId = id;
            m_online[id] = session;
            user.LastSeen = DateTime.Now;

            List<byte[]> held = new List<byte[]>(user.Held);
            user.Held.Clear();
            foreach (byte[] data in held)
                if (!Write(session, data))
                    user.Held.Add(data);
        }

        private static NSerializer MakeChat(string from, int messageId, byte type, string message, string ext, byte[] bytes)
        {
            NSerializer buf = new NSerializer(TypeHeader.CHAT);
            buf.Add(from);
            buf.Add(messageId);
            buf.Add(type);
            buf.Add(message);
            buf.Add(ext);
            buf.Add(bytes);
            buf.Add(DateTime.Now);
            return buf;
        }

        private static NSerializer Sent(string to, int messageId)
        {
            NSerializer buf = new NSerializer(TypeHeader.NOTIFICATION);
            buf.Add((byte)Notification.CHAT_SENT);
            buf.Add(to);
            buf.Add(messageId);
            return buf;
        }

        /// <summary>
        /// A chat from a POS contact to the user.
        /// </summary>
        private void PosChat(string userId, string posId, string message)
        {
            Send(userId, MakeChat(posId, ++m_state.LastMessageId, 0, message, string.Empty, Util.EmptyBytes));
        }

        private void Chat(Session session, Deserializer buf)
        {
            string to = null, message = null, ext = null;
            int messageId = 0;
            byte type = 0;
            byte[] bytes = null;
            if (!buf.Extract(ref to) || !buf.Extract(ref messageId) || !buf.Extract(ref type) ||
                !buf.Extract(ref message) || !buf.Extract(ref ext) || !buf.Extract(ref bytes))
                return;

            Reply(session, Sent(to, messageId));
            if (new Contact(to).IsServerPOS)
                PosChat(session.UserId, to, ManualChat(to, session.UserId, message));
            else
                Send(to, MakeChat(session.UserId, messageId, type, message, ext, bytes));
        }

        /// <summary>
        /// The block holds the message, the attachment's extension and bytes, then a contact ID and
        /// message ID for each recipient.
        /// </summary>
        private void Broadcast(Session session, User user, Deserializer buf)
        {
            byte[] plain = null;
            if (!buf.ExtractSecure(ref plain, user.Keys[user.Keys.Count - 1]))
                return;

            Deserializer block = new Deserializer(plain);
            string message = null, ext = null, to = null;
            byte[] bytes = null;
            int messageId = 0;
            if (!block.Extract(ref message) || !block.Extract(ref ext) || !block.Extract(ref bytes))
                return;
            while (block.Extract(ref to) && block.Extract(ref messageId))
            {
                Send(to, MakeChat(session.UserId, messageId, 0, message, ext, bytes));
                Reply(session, Sent(to, messageId));
            }
        }

        /// <summary>
        /// Status and picture uploads are kept and go to every online user who synced this one;
        /// chat statuses go on to the other side of the chat.
        /// </summary>
        private void ReceiveNotification(Session session, User user, Deserializer buf)
        {
            byte type = 0;
            if (!buf.Extract(ref type))
                return;

            NSerializer pass = new NSerializer(TypeHeader.NOTIFICATION);
            pass.Add(type);
            pass.Add(session.UserId);
            switch ((Notification)type)
            {
                case Notification.USER_UPDATE_STATUS:
                {
                    if (!buf.Extract(ref user.Status))
                        return;
                    pass.Add(user.Status);
                    ToWatchers(session.UserId, pass);
                } break;
                case Notification.USER_UPDATE_DP:
                {
                    byte[] picture = null;
                    if (!buf.Extract(ref picture))
                        return;
                    user.Picture = picture.Length == 0 ? null : picture;
                    pass.Add(picture);
                    ToWatchers(session.UserId, pass);
                } break;
                case Notification.CHAT_DELIVERED:
                case Notification.CHAT_READ:
                case Notification.CHAT_CANCEL:
                {
                    string other = null;
                    int messageId = 0;
                    if (!buf.Extract(ref other) || !buf.Extract(ref messageId))
                        return;
                    pass.Add(messageId);
                    Send(other, pass);
                } break;
            }
        }

        private void ToWatchers(string id, NSerializer buf)
        {
            byte[] data = buf.ToArray();
            foreach (KeyValuePair<string, Session> online in m_online)
                if (online.Key != id && m_state.Users[online.Key].Synced.Contains(id))
                    Write(online.Value, data);
        }

        /// <summary>
        /// Now for a user online or a POS contact, else the time the user was last seen.
        /// </summary>
        private void LastActivity(Session session, Deserializer buf)
        {
            NSerializer reply = new NSerializer(TypeHeader.LAST_ACTIVITY);
            string id = null;
            while (buf.Extract(ref id))
            {
                User user = KnownUser(id);
                if (m_online.ContainsKey(id) || new Contact(id).IsServerPOS)
                {
                    reply.Add(id);
                    reply.Add(DateTime.Now);
                }
                else if (user != null)
                {
                    reply.Add(id);
                    reply.Add(user.LastSeen);
                }
            }
            Reply(session, reply);
        }

        /// <summary>
        /// Records whom the user synced, and answers each known contact whose status or picture
        /// hash differs from what the client holds. A POS contact's status names its service.
        /// </summary>
        private void ContactSync(Session session, User user, Deserializer buf)
        {
            NSerializer reply = new NSerializer(TypeHeader.CONTACT_SYNC);
            bool changed = false;
            string id = null, status = null;
            int hash = 0;
            while (buf.Extract(ref id) && buf.Extract(ref status) && buf.Extract(ref hash))
            {
                user.Synced.Add(id);
                Contact contact = new Contact(id);
                User other = KnownUser(id);
                string theirs = other != null ? Util.GuardValue(other.Status) : contact.IsServerPOS ? "Server POS " + contact.Name : null;
                byte[] picture = other == null ? null : other.Picture;
                if (theirs == null || (theirs == status && (picture == null ? 0 : Crypto.hash(picture)) == hash))
                    continue;

                reply.Add(id);
                reply.Add(theirs);
                reply.Add(picture);
                changed = true;
            }
            if (changed)
                Reply(session, reply);
        }
    }
}
