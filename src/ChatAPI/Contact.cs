/*
 * Models one chat peer, identified by a lower-cased ID that alone decides equality and hashing. A
 * contact derives a display name, hides its status and DP while blocked, sorts itself in contact
 * lists, and lazily creates its conversation and its transaction history store. In the POS part,
 * each request method hands a request number, fields and timeout to SendPos, which queues the
 * packet together with a PosType naming this contact and number. HandlePos takes a request number
 * and reply payload, parses the payload and raises the static callback for that number;
 * NotifyPosSent raises OnTrxSent for number 27.
 */
namespace ChatAPI {

    using System;

    public class Contact {

        /// <summary>
        /// Lower-cased in the constructor, so ids that differ only in case give equal contacts with
        /// equal hashes.
        /// </summary>
        public readonly string ID;
        private string m_name;
        private string m_status;
        private ImageData m_DP;
        private string m_extraInfo;
        /// <summary>
        /// True when the id has an underscore after its first character; an underscore at index 0
        /// does not count.
        /// </summary>
        public readonly bool IsServerPOS;
        public bool IsBlocked;
        private Conversation m_conversation;
        public DateTime LastActivity;

        public Contact(string id) : this(id, null) { }
        public Contact(string id, string name)
            : this(id, name, null, null, null) {
        }

        public Contact(string id, string name, string status, ImageData dp, string extraInfo) {
            ID = id.ToLower();
            IsServerPOS = id.IndexOf('_') > 0;
            // Without a name, a server POS id is upper-cased and loses its last underscore part,
            // so "abc_def_9" becomes "ABC DEF". Any other id is used as the name exactly as given,
            // keeping its case.
            if (string.IsNullOrEmpty(name)) {
                if(IsServerPOS) {
                    var split = id.ToUpper().Split('_');
                    name = string.Join(" ", split, 0 ,split.Length - 1);
                } else {
                    name = id;
                }
            }
            m_name = name;
            m_status = status;
            m_DP = dp;
            m_extraInfo = extraInfo;
        }

        public override bool Equals(object obj) {
            Contact c = obj as Contact;
            return c != null && string.Equals(ID, c.ID);
        }

        public override int GetHashCode() {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Reads the raw fields, so a blocked contact keeps its active rank even though Status and
        /// DP hide their values.
        /// </summary>
        public bool IsActive {
            get {
                return m_DP != null || !string.IsNullOrEmpty(m_status);
            }
        }

        /// <summary>
        /// Counts whole minutes since LastActivity, truncated toward zero. 119 seconds gives 1
        /// (online), 120 gives 2 (offline), and an activity time less than a minute ahead gives 0
        /// (online).
        /// </summary>
        public bool IsOnline(DateTime timeNow) {
            long min = ((timeNow.Ticks - LastActivity.Ticks) / TimeSpan.TicksPerMinute);
            return min >= 0 && min < 2;
        }

        /// <summary>
        /// Sort order for contact lists: unblocked before blocked, then active before inactive,
        /// then server POS before others, then by stored name ignoring case. A negative result puts
        /// a first, and a null name sorts before any other name.
        /// </summary>
        public static int Comparer(Contact a, Contact b) {
            if (a.IsBlocked) {
                if (!b.IsBlocked) {
                    return 1;
                }
            } else if (b.IsBlocked) {
                return -1;
            }
            if (!a.IsActive) {
                if (b.IsActive) {
                    return 1;
                }
            } else if (!b.IsActive) {
                return -1;
            }
            if (!a.IsServerPOS) {
                if (b.IsServerPOS) {
                    return 1;
                }
            } else if (!b.IsServerPOS) {
                return -1;
            }
            return string.Compare(a.m_name, b.m_name, true);
        }

        public string Name {
            get {
                return Util.GuardValue(m_name);
            }
            set {
                m_name = value;
            }
        }

        public string Status {
            get {
                string status = Util.GuardValue(m_status);
                // A blocked contact always shows the marker text, and the stored status is left
                // untouched.
                if (IsBlocked) {
                    return "TERBLOKIR";
                }
                // A stored status equal to the marker is wiped from the field too, so the marker
                // only appears while IsBlocked is set.
                if (status == "TERBLOKIR") {
                    m_status = status = string.Empty;
                }
                return status;
            }
            set {
                m_status = value;
            }
        }

        public ImageData DP {
            get {
                // The setter still stores a value while the contact is blocked, so the picture
                // comes back once IsBlocked is cleared.
                return IsBlocked ? null : m_DP;
            }
            set {
                m_DP = value;
            }
        }

        public string ExtraInfo {
            get {
                return Util.GuardValue(m_extraInfo);
            }
            set {
                m_extraInfo = value;
            }
        }

        /// <summary>
        /// Created on the first call and reused until CloseConversation drops it.
        /// </summary>
        public Conversation GetConversation() {
            if (m_conversation == null) {
                m_conversation = new Conversation(this);
            }
            return m_conversation;
        }

        public void EnterConversation() {
            // Does nothing until GetConversation has created a conversation.
            if (m_conversation != null) {
                m_conversation.Enter();
            }
        }

        public void LeaveConversation() {
            // Acts only when this contact's conversation is the current one. After clearing it, a
            // last message that came in is handed to UpdateRecentChat.
            if (m_conversation != null && Conversation.CurrentConversation != null && Conversation.CurrentConversation.Parent == this) {
                Conversation.CurrentConversation = null;
                var list = m_conversation.GetList();
                if (list.Count > 0) {
                    var last = list[list.Count - 1];
                    if (last.Direction == ChatMessage.TypeDirection.IN) {
                        DataStorage.UpdateRecentChat(last);
                    }
                }
            }
        }

        public void CloseConversation() {
            if (m_conversation != null) {
                // Leaves first, while m_conversation is still set, so the current conversation is
                // cleared before Close.
                LeaveConversation();
                m_conversation.Close();
            }
            m_conversation = null;
        }

        private Connector.TrxHistoryDB m_history;
        /// <summary>
        /// Creates the contact's directory if needed and opens history.fdt there once; later calls
        /// reuse that object.
        /// </summary>
        public Connector.TrxHistoryDB GetHistory() {
            if (m_history == null) {
                var ldir = DataStorage.GetContactDir(ID);
                if (!System.IO.Directory.Exists(ldir)) {
                    System.IO.Directory.CreateDirectory(ldir);
                }
                m_history = new Connector.TrxHistoryDB(System.IO.Path.Combine(ldir, "history.fdt"));
            }
            return m_history;
        }

        // POS START ==========================================================

        public delegate void OnAgenInfoDelegate(Contact contact, Connector.Agen result);
        /// <summary>
        /// The callbacks are static and shared by every contact; the contact argument tells which
        /// one replied.
        /// </summary>
        public static OnAgenInfoDelegate OnAgenInfo;
        public void AgenInfo() {
            // Request 5 sends no fields; 9000 is the timeout handed to Network.Enqueue.
            SendPos(5, null, 9000);
        }

        public delegate void OnChangePinDelegate(Contact contact, int result);
        public static OnChangePinDelegate OnChangePin;
        public void ChangePin(string newPin, string oldPin) {
            // The new PIN is sent first, then the old one.
            SendPos(6, new[] { newPin, oldPin }, 18000);
        }

        public delegate void OnGetProductDelegate(Contact contact, Connector.Product[] result);
        public static OnGetProductDelegate OnGetProduk;
        public void GetProduct() {
            SendPos(26, null, 9000);
        }

        public delegate void OnTrxDelegate(Contact contact, Connector.TrxResult result);
        public static OnTrxDelegate OnTrx;
        public void Trx(Connector.TrxData trx, string productCode, string pin, string hpCustomer) {
            // Field order: transaction id, product code, destination, PIN, then hpCustomer.
            SendPos(27, new[] { trx.TrxId.ToString(), productCode, trx.Destination, pin, hpCustomer }, 18000);
        }

        public void CheckStatus(Connector.TrxData trx) {
            // Request 28 sends the transaction id and the date in ticks; its reply goes through
            // OnTrx, like request 27.
            SendPos(28, new[] { trx.TrxId.ToString(), trx.Date.Ticks.ToString() }, 9000);
        }

        public delegate void OnCheckBillDelegate(Contact contact, Connector.TrxResult result);
        public static OnCheckBillDelegate OnCheckBill;
        public void CheckBill(Connector.InqData inq, string pin) {
            // The product field is the code alone, or the code and Period joined by a dot: code
            // "A" with period "3" gives "A.3".
            SendPos(29, new[] { string.IsNullOrEmpty(inq.Period) ? inq.Product.Code : inq.Product.Code + "." + inq.Period, inq.Destination, pin, inq.TrxId.ToString() }, 18000);
        }

        public delegate void OnAdminInfoDelegate(Contact contact, string result);
        public static OnAdminInfoDelegate OnAdminInfo;
        /// <summary>
        /// Replies to requests 30 and 31 reach OnAdminInfo as the raw reply string.
        /// </summary>
        public void TransferDep(string target, string amount, string pin) {
            SendPos(30, new[] { target, amount, pin }, 18000);
        }
        
        public void RequestTicket(string amount, string pin) {
            SendPos(31, new[] { amount, pin }, 18000);
        }

        public void SetActive(string target, bool active, string pin) {
            // The active state is sent as "1" or "0".
            SendPos(32, new[] { target, active ? "1" : "0", pin }, 18000);
        }

        public void RegisterDownline(string name, string hp, string address, string postalCode, string pin) {
            SendPos(33, new[] { name, hp, address, postalCode, pin }, 18000);
        }

        public delegate void OnBookDelegate(Contact contact, Connector.BookResult result);
        public static OnBookDelegate OnBook;
        public void Book(long trxId, int vendorType, int bookType, string data) {
            SendPos(45, new[] { trxId.ToString(), vendorType.ToString(), bookType.ToString(), data }, 24000);
        }

        /// <summary>
        /// Packet layout: the POS header, this ID, the request number, then the fields joined into
        /// one string by Util.CommonJoin when data is not null. The PosType passed along carries
        /// this contact and the request number.
        /// </summary>
        private void SendPos(byte type, string[] data, int timeOut) {
            var n = new NSerializer(TypeHeader.POS);
            n.Add(ID);
            n.Add(type);
            if (data != null) {
                n.Add(Util.CommonJoin(data));
            }
            Network.Enqueue(n, timeOut, new PosType(this, type), null);
        }

        /// <summary>
        /// Picks the callback by request number and ignores numbers with no case. Each handler is
        /// copied to a local before the null check, so it cannot become null between the check and
        /// the call. A null buf makes the parsers return null, or 2 for a PIN change.
        /// </summary>
        internal void HandlePos(byte type, Deserializer buf) {
            switch (type) {
                case 5: {
                    var v = OnAgenInfo;
                    if (v != null) {
                        v(this, ParseAgenInfo(buf));
                    }
                } break;
                case 6: {
                    var v = OnChangePin;
                    if (v != null) {
                        v(this, ParseChangePin(buf));
                    }
                } break;
                case 26: {
                    var v = OnGetProduk;
                    if (v != null) {
                        v(this, ParseGetProduct(buf));
                    }
                } break;
                case 27:
                case 28: {
                    var v = OnTrx;
                    if (v != null) {
                        v(this, ParseTrx(buf));
                    }
                } break;
                case 29: {
                    var v = OnCheckBill;
                    if (v != null) {
                        v(this, ParseTrx(buf));
                    }
                } break;
                case 30:
                case 31: {
                    var v = OnAdminInfo;
                    if (v != null) {
                        v(this, ParseString(buf));
                    }                
                } break;
                case 45: {
                    var v = OnBook;
                    if (v != null) {
                        v(this, ParseBook(buf));
                    }
                } break;
            }
        }

        public delegate void OnTrxSentDelegate(Contact contact);
        public static OnTrxSentDelegate OnTrxSent;
        internal void NotifyPosSent(int type) {
            // Only request 27 raises an event when it is sent.
            switch (type) {
                case 27: {
                    var t = OnTrxSent;
                    if (t != null) {
                        t(this);
                    }
                } break;
            }
        }

        /// <summary>
        /// Each parser reads one string; a null buf or a failed read yields null here and in the
        /// parsers below, except ParseChangePin.
        /// </summary>
        private static Connector.Agen ParseAgenInfo(Deserializer buf) {
            string status = null;
            if (buf == null || !buf.Extract(ref status)) {
                return null;
            }
            return new Connector.Agen(Util.CommonSplit(status));
        }

        private static int ParseChangePin(Deserializer buf) {
            string result = null;
            if (buf == null || !buf.Extract(ref result)) {
                return 2;
            }
            // A non-numeric reply makes Convert.ToInt32 throw instead of returning a code.
            return Convert.ToInt32(result);
        }

        private static Connector.Product[] ParseGetProduct(Deserializer buf) {
            string responseString = null;
            if (buf == null || !buf.Extract(ref responseString)) {
                return null;
            }
            string[] split = Util.CommonSplit(responseString);
            // The reply holds five fields per product, so 12 fields give 2 products and the last 2
            // fields are ignored.
            int n = split.Length / 5;
            var result = new Connector.Product[n];
            for (int i = 0; i < n; ++i) {
                result[i] = new Connector.Product(split, i * 5);
            }
            return result;
        }

        private static Connector.TrxResult ParseTrx(Deserializer buf) {
            string result = null;
            if (buf == null || !buf.Extract(ref result)) {
                return null;
            }
            return new Connector.TrxResult(Util.CommonSplit(result));
        }

        private static Connector.BookResult ParseBook(Deserializer buf) {
            string result = null;
            if (buf == null || !buf.Extract(ref result)) {
                return null;
            }
            return new Connector.BookResult(Util.CommonSplit(result));
        }

        private static string ParseString(Deserializer buf) {
            string result = null;
            if (buf == null || !buf.Extract(ref result)) {
                return null;
            }
            return result;
        }

        // POS END ============================================================
    }

    /// <summary>
    /// Carries the contact and request number alongside a queued POS packet.
    /// </summary>
    internal class PosType {
        public Contact Contact;
        public byte Type;

        public PosType(Contact contact, byte type) {
            Contact = contact;
            Type = type;
        }
    }
}
