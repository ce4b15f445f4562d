using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using ChatAPI;
using ChatServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One stand-in server for the tests below, at the port of the tests' App.config; its output
    /// (the activation codes) is captured.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public static readonly int Port = int.Parse(System.Configuration.ConfigurationManager.AppSettings["ServerPort"]);
        public readonly Server Server = new Server();
        /// <summary>
        /// Where the server keeps its state, so that it comes back the same after a restart.
        /// </summary>
        public readonly string StateDir = Path.Combine(Path.GetTempPath(), "welsalor-server-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Output = new StringWriter();
        private readonly TextWriter m_console = Console.Out;

        public ServerFixture()
        {
            Console.SetOut(TextWriter.Synchronized(Output));
            Server.Start(Port, StateDir);
        }

        internal static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// The code the server printed for the ID, the SMS stand-in.
        /// </summary>
        internal string CodeFor(string id)
        {
            string code = null;
            WaitFor(() => (code = Regex.Match(Output.ToString(), "code for " + id + ": (\\d{6})").Groups[1].Value).Length == 6);
            return code;
        }

        internal void Activate(string id)
        {
            bool activated = false;
            DataStorage.OnActivation = ok => activated = ok;
            DataStorage.ActivationRequestCode(id, delegate { });
            DataStorage.ActivationSubmitCode(id, CodeFor(id), delegate { });
            WaitFor(() => activated);
        }

        public void Dispose()
        {
            Network.Close();
            Server.Stop();
            Console.SetOut(m_console);
        }
    }

    /// <summary>
    /// ChatAPI's own code against the stand-in server on loopback. DataStorage holds one user a
    /// process: a second user talks on the wire directly.
    /// </summary>
    /// <summary>
    /// Every test that talks to the server is in this collection, so one server serves them all
    /// and none is started again after it stops (Network would log the last owner in again).
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    [Collection("Server")]
    public class ServerTests
    {
        private readonly ServerFixture m_fixture;

        public ServerTests(ServerFixture fixture)
        {
            m_fixture = fixture;
            string root = Path.Combine(Path.GetTempPath(), "welsalor-server-" + Guid.NewGuid().ToString("N"));
            DataStorage.Initialize(Path.Combine(root, "private"), Path.Combine(root, "public"));
        }

        /// <summary>
        /// A second user, activated and logged in on its own connection.
        /// </summary>
        internal class Wire : IDisposable
        {
            private readonly TcpClient m_client = new TcpClient("127.0.0.1", ServerFixture.Port) { ReceiveTimeout = 10000 };

            public Wire(ServerFixture server, string id)
            {
                Send(TypeHeader.ACTIVATION, id, (byte)0);
                Send(TypeHeader.ACTIVATION, id, (byte)1, server.CodeFor(id));
                byte[] key = null;
                Read(TypeHeader.ACTIVATION).Extract(ref key);

                NSerializer login = new NSerializer(TypeHeader.LOGIN);
                login.Add(id);
                login.Add((byte)15);
                login.SecureAdd(StringEncoder.UTF8.GetBytes(id), key);
                login.Add(2);
                Network.WriteFrame(m_client.GetStream(), login.ToArray(), null);
                byte status = 9;
                Read(TypeHeader.LOGIN).Extract(ref status);
                Assert.Equal((byte)LoginStatus.SUCCESS, status);
            }

            public void Send(TypeHeader header, params object[] fields)
            {
                NSerializer buf = new NSerializer(header);
                foreach (object field in fields)
                {
                    if (field is string s) buf.Add(s);
                    else if (field is byte b) buf.Add(b);
                    else if (field is int i) buf.Add(i);
                    else buf.Add((byte[])field);
                }
                Network.WriteFrame(m_client.GetStream(), buf.ToArray(), null);
            }

            /// <summary>
            /// The next packet with the header (and notification type), past them.
            /// </summary>
            public Deserializer Read(TypeHeader header, Notification? type = null)
            {
                while (true)
                {
                    Deserializer buf = new Deserializer(Network.ReadFrame(m_client.GetStream()));
                    byte h = 0, t = 0;
                    buf.Extract(ref h);
                    if (h == (byte)header && (type == null || (buf.Extract(ref t) && t == (byte)type)))
                        return buf;
                }
            }

            public void Dispose()
            {
                m_client.Close();
            }
        }

        [Fact]
        public void ActivationRefusesAWrongCodeThenLogsIn()
        {
            bool? activated = null;
            DataStorage.OnActivation = ok => activated = ok;
            DataStorage.ActivationRequestCode("6281300000001", delegate { });
            string code = m_fixture.CodeFor("6281300000001");
            DataStorage.ActivationSubmitCode("6281300000001", code == "000000" ? "111111" : "000000", delegate { });
            ServerFixture.WaitFor(() => activated == false);
            Assert.Null(DataStorage.Owner);

            DataStorage.ActivationSubmitCode("6281300000001", code, delegate { });
            ServerFixture.WaitFor(() => activated == true);
            Assert.Equal("6281300000001", DataStorage.Owner.ID);
        }

        [Fact]
        public void ChatGoesBothWaysWithItsStatuses()
        {
            m_fixture.Activate("6281300000002");
            using (Wire other = new Wire(m_fixture, "6281300000003"))
            {
                Conversation conversation = DataStorage.AddContactAuto("6281300000003").GetConversation();
                conversation.Enter();
                int id = conversation.SendChat("halo", null).MessageId;
                Func<Notification> status = () => conversation.GetList().Single(c => c.MessageId == id).Status;

                Deserializer chat = other.Read(TypeHeader.CHAT);
                string from = null, message = null;
                int messageId = 0;
                byte type = 1;
                Assert.True(chat.Extract(ref from) && chat.Extract(ref messageId) && chat.Extract(ref type) && chat.Extract(ref message));
                Assert.Equal(("6281300000002", id, "halo"), (from, messageId, message));
                ServerFixture.WaitFor(() => status() == Notification.CHAT_SENT);

                other.Send(TypeHeader.NOTIFICATION, (byte)Notification.CHAT_DELIVERED, from, id);
                ServerFixture.WaitFor(() => status() == Notification.CHAT_DELIVERED);
                other.Send(TypeHeader.NOTIFICATION, (byte)Notification.CHAT_READ, from, id);
                ServerFixture.WaitFor(() => status() == Notification.CHAT_READ);

                // Back the other way: it lands in the conversation on screen, answered delivered.
                other.Send(TypeHeader.CHAT, from, 42, (byte)0, "hai juga", string.Empty, Util.EmptyBytes);
                ServerFixture.WaitFor(() => conversation.GetList().Any(c => c.Message == "hai juga" && c.Direction == ChatMessage.TypeDirection.IN));
                Deserializer delivered = other.Read(TypeHeader.NOTIFICATION, Notification.CHAT_DELIVERED);
                Assert.True(delivered.Extract(ref from) && delivered.Extract(ref messageId));
                Assert.Equal(("6281300000002", 42), (from, messageId));
            }
        }
    }
}
