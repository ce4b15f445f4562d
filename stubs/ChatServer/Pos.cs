// A stand-in for the POS/billing service and the train vendor (BRIMENIX) that welsalor's POS
// contacts reach through the chat server, written for this project. Every contact ID holding '_'
// is such a POS server; each user is an agent there, with a balance, a PIN, deposit tickets,
// downlines and a transaction history. Replies are computed from the request and this state.
namespace ChatServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;
    using System.Text;
    using ChatAPI;
    using ChatAPI.Connector;

    [Serializable]
    internal class Agent
    {
        public string Kode;
        public string Nama;
        public string Alamat;
        public string Hp;
        public int Saldo;
        public string Pin = Server.DefaultPin;
        public bool Aktif = true;
        public readonly List<string> Downlines = new List<string>();
        public readonly List<Ticket> Tickets = new List<Ticket>();
        /// <summary>
        /// Each transaction's result as sent, the TrxResult fields joined.
        /// </summary>
        public readonly Dictionary<long, string> Results = new Dictionary<long, string>();
        /// <summary>
        /// Bill inquiries, paid under the inquiry's trx id.
        /// </summary>
        public readonly Dictionary<long, Bill> Bills = new Dictionary<long, Bill>();
    }

    /// <summary>
    /// A deposit ticket waiting for its bank transfer.
    /// </summary>
    [Serializable]
    internal class Ticket
    {
        public int Amount;
        public DateTime Time;
    }

    [Serializable]
    internal class Bill
    {
        public string Code;
        public string Destination;
        public string Name;
        /// <summary>
        /// yyyyMM of each month billed, with its amount.
        /// </summary>
        public string[] Months;
        public int[] Amounts;
        public int Admin;
        public int Total;
    }

    [Serializable]
    internal class Search
    {
        public DateTime Date;
        public string From;
        public string To;
    }

    [Serializable]
    internal class Booking
    {
        public long TrxId;
        public string Code;
        public string NoKA;
        public string SubTipe;
        public DateTime Date;
        public string From;
        public string To;
        public int Adults;
        /// <summary>
        /// Four fields each (name, birth date, phone, ID card), adults first, then infants.
        /// </summary>
        public string[] Passengers;
        public int Total;
        public DateTime Deadline;
        public bool Paid;
    }

    internal partial class State
    {
        /// <summary>
        /// By POS ID + "/" + user ID.
        /// </summary>
        public readonly Dictionary<string, Agent> Agents = new Dictionary<string, Agent>();
        /// <summary>
        /// Product code / customer ID / yyyyMM of each month paid.
        /// </summary>
        public readonly HashSet<string> PaidBills = new HashSet<string>();
        /// <summary>
        /// Train searches and bookings by their trx id.
        /// </summary>
        public readonly Dictionary<long, Search> Searches = new Dictionary<long, Search>();
        public readonly Dictionary<long, Booking> Bookings = new Dictionary<long, Booking>();
    }

    /// <summary>
    /// The train vendor's timetable: number, name, classes (type:subtype:seats:fare over the whole
    /// route), then the stops with their times, at stations of uc_GetSchedule. Trains run daily.
    /// </summary>
    internal class Train
    {
        public readonly string No;
        public readonly string Name;
        public readonly string[][] Classes;
        public readonly string[] Stations;
        public readonly string[] Times;

        public static readonly Train[] All = Array.ConvertAll(new[] {
            "7001|ARGO PARAHYANGAN|EKSEKUTIF:A:50:150000,EKONOMI:C:80:90000|GAMBIR 05:00,JATINEGARA 05:15,BEKASI 05:32,PURWAKARTA 06:40,BANDUNG 08:10",
            "7002|ARGO PARAHYANGAN|EKSEKUTIF:A:50:150000,EKONOMI:C:80:90000|BANDUNG 15:00,PURWAKARTA 16:30,BEKASI 17:38,JATINEGARA 17:55,GAMBIR 18:10",
            "7003|TAKSAKA|EKSEKUTIF:A:50:420000|GAMBIR 08:45,CIREBON 11:40,PURWOKERTO 13:35,KUTOARJO 14:55,YOGYAKARTA 15:45",
            "7004|TAKSAKA|EKSEKUTIF:A:50:420000|YOGYAKARTA 20:00,KUTOARJO 20:50,PURWOKERTO 22:10,CIREBON 00:05,GAMBIR 03:00",
            "7005|ARGO BROMO ANGGREK|EKSEKUTIF:A:50:550000,BISNIS:B:64:380000|GAMBIR 08:20,CIREBON 11:00,SEMARANGTAWANG 13:40,SURABAYA PASAR TURI 17:10",
            "7006|ARGO BROMO ANGGREK|EKSEKUTIF:A:50:550000,BISNIS:B:64:380000|SURABAYA PASAR TURI 20:00,SEMARANGTAWANG 23:20,CIREBON 02:00,GAMBIR 04:40",
            "7007|MATARMAJA|EKONOMI:C:106:260000|PASAR SENEN 10:00,CIREBON 13:10,TEGAL 14:30,SEMARANGPONCOL 17:20,SOLOJEBRES 20:00,MADIUN 21:50,MALANG 01:00",
            "7008|MATARMAJA|EKONOMI:C:106:260000|MALANG 12:00,MADIUN 15:10,SOLOJEBRES 17:00,SEMARANGPONCOL 19:40,TEGAL 22:30,CIREBON 23:50,PASAR SENEN 03:00"
        }, row => new Train(row));

        private Train(string row)
        {
            string[] r = row.Split('|');
            No = r[0];
            Name = r[1];
            Classes = Array.ConvertAll(r[2].Split(','), c => c.Split(':'));
            string[] stops = r[3].Split(',');
            Stations = Array.ConvertAll(stops, s => s.Substring(0, s.Length - 6));
            Times = Array.ConvertAll(stops, s => s.Substring(s.Length - 5));
        }

        public static Train Find(string no)
        {
            return Array.Find(All, t => t.No == no);
        }

        public string[] FindClass(string subTipe)
        {
            return Array.Find(Classes, k => k[1] == subTipe);
        }

        /// <summary>
        /// The class's route fare by the share of the route travelled, to 5.000.
        /// </summary>
        public int Fare(string[] kelas, string from, string to)
        {
            int stops = Array.IndexOf(Stations, to) - Array.IndexOf(Stations, from);
            return Math.Max(1, (int)Math.Round(int.Parse(kelas[3]) * stops / (Stations.Length - 1.0) / 5000)) * 5000;
        }
    }

    public partial class Server
    {
        public const string DefaultPin = "1234";
        public const int DefaultSaldo = 1000000;

        /// <summary>
        /// Five fields a product, as Product reads them: provider, description, code, price,
        /// category (TypeProduct's). A postpaid price is the admin fee a month; the ticket's is the
        /// booking's admin fee.
        /// </summary>
        private static readonly string[] m_catalog = BuildCatalog();

        private static readonly string[] m_names = { "BUDI SANTOSO", "SITI RAHAYU", "AGUS SETIAWAN", "DEWI LESTARI", "HENDRA WIJAYA", "RINA MARLINA" };

        private static string[] BuildCatalog()
        {
            List<string> c = new List<string>();
            // Prepaid: provider, code prefix, category, nominals in thousands.
            foreach (string row in new[] {
                "TELKOMSEL|S|1|5,10,25,50,100", "INDOSAT|I|1|5,10,25,50,100", "XL|X|1|5,10,25,50,100",
                "PLN|PLN|2|20,50,100,200,500", "GOOGLE PLAY|GP|3|20,50,100", "GARENA|GR|3|10,20,50",
                "K-VISION|KV|4|50,100,200", "TRANSVISION|TV|4|50,100,200" })
            {
                string[] r = row.Split('|');
                foreach (string n in r[3].Split(','))
                {
                    int nominal = int.Parse(n) * 1000;
                    c.AddRange(new[] { r[0], r[0] + " " + Rp(nominal).Substring(3), r[1] + n, (nominal + 500 + nominal / 50).ToString(), r[2] });
                }
            }
            foreach (string row in new[] {
                "PLN|PLN Pascabayar|PLNPASCA|101", "TELKOM|Telepon Rumah|TELKOM|102", "PDAM|PDAM Kota Bandung|PDAMBDG|103",
                "PDAM|PDAM Kota Surabaya|PDAMSBY|103", "TRANSVISION|Transvision|TVTRANS|104", "BPJS|BPJS Kesehatan|BPJSKS|105",
                "TELKOMSEL|Telkomsel Halo|HALO|106", "INDOSAT|Indosat Matrix|MATRIX|106", "ADIRA|Adira Finance|ADIRA|107",
                "FIF|FIF Group|FIF|107", "|Tiket Kereta Api|KAI|201" })
            {
                string[] r = row.Split('|');
                c.AddRange(new[] { r[0], r[1], r[2], r[3] == "201" ? "7500" : "2500", r[3] });
            }
            return c.ToArray();
        }

        private static Product FindProduct(string code)
        {
            for (int i = 0; i < m_catalog.Length; i += 5)
                if (m_catalog[i + 2] == code)
                    return new Product(m_catalog, i);
            return null;
        }

        private static string Rp(int amount)
        {
            return "Rp " + amount.ToString("#,0", CultureInfo.InvariantCulture).Replace(',', '.');
        }

        /// <summary>
        /// A stable number from text, for values computed from a request.
        /// </summary>
        private static int Hash(string text)
        {
            int h = 17;
            foreach (char c in text)
                h = h * 31 + c;
            return h & int.MaxValue;
        }

        /// <summary>
        /// "label : value" lines from label and value pairs.
        /// </summary>
        private static string Text(string[] rows)
        {
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < rows.Length; i += 2)
                s.Append(rows[i] + " : " + rows[i + 1] + "\r\n");
            return s.ToString();
        }

        /// <summary>
        /// A receipt page from label and value pairs.
        /// </summary>
        private static string Html(string title, string[] rows)
        {
            StringBuilder s = new StringBuilder("<html><body style=\"font-family:Arial\"><h3>" + WebUtility.HtmlEncode(title) + "</h3><table>");
            for (int i = 0; i < rows.Length; i += 2)
                s.Append("<tr><td>" + WebUtility.HtmlEncode(rows[i]) + "</td><td>: " + WebUtility.HtmlEncode(rows[i + 1]) + "</td></tr>");
            return s.Append("</table></body></html>").ToString();
        }

        private static string TrxReply(long trxId, int status, string description, string html, int price)
        {
            return Util.CommonJoin(new[] { trxId.ToString(), status.ToString(), description, html, price.ToString() });
        }

        private static string BookReply(long trxId, string vendor, int bookType, int status, string data)
        {
            return Util.CommonJoin(new[] { trxId.ToString(), vendor, bookType.ToString(), status.ToString(), data });
        }

        private static string Refusal(Agent agent, string pin)
        {
            return !agent.Aktif ? "akun agen tidak aktif" : pin != agent.Pin ? "PIN salah" : null;
        }

        private static string NormalizeHp(string hp)
        {
            hp = hp.Trim().TrimStart('+').ToLower();
            return hp.StartsWith("0") ? "62" + hp.Substring(1) : hp;
        }

        /// <summary>
        /// A POS request: the reply carries the same POS ID and type, and the result fields joined.
        /// Types 32 and 33 have no reply handler in the client and are answered by a chat.
        /// </summary>
        private void HandlePos(Session session, Deserializer buf)
        {
            string posId = null, data = null;
            byte type = 0;
            if (!buf.Extract(ref posId) || !buf.Extract(ref type))
                return;
            buf.Extract(ref data);
            string[] f = Util.CommonSplit(Util.GuardValue(data));
            Agent agent = GetAgent(posId, session.UserId);

            string result;
            switch (type)
            {
                case 5: result = AgentInfo(posId, agent); break;
                case 6: result = ChangePin(agent, f); break;
                case 26: result = Util.CommonJoin(m_catalog); break;
                case 27: result = Purchase(posId, agent, f); break;
                case 28: result = CheckStatus(agent, f); break;
                case 29: result = CheckBill(agent, f); break;
                case 30: result = Transfer(posId, agent, f); break;
                case 31: result = DepositTicket(posId, agent, f); break;
                case 32: PosChat(session.UserId, posId, SetActive(posId, agent, f)); return;
                case 33: PosChat(session.UserId, posId, Register(posId, agent, f)); return;
                case 45: result = Book(f); break;
                default: return;
            }

            NSerializer reply = new NSerializer(TypeHeader.POS);
            reply.Add(posId);
            reply.Add(type);
            reply.Add(result);
            Reply(session, reply);
        }

        /// <summary>
        /// A user's first request to a POS makes the user an agent there with the default saldo.
        /// </summary>
        private Agent GetAgent(string posId, string userId)
        {
            Agent agent;
            if (!m_state.Agents.TryGetValue(posId + "/" + userId, out agent))
                agent = AddAgent(posId, userId, "Agen " + userId, "-", DefaultSaldo);
            return agent;
        }

        private Agent AddAgent(string posId, string hp, string nama, string alamat, int saldo)
        {
            int count = 0;
            foreach (string key in m_state.Agents.Keys)
                if (key.StartsWith(posId + "/"))
                    count++;
            Agent agent = new Agent { Kode = "AG" + (count + 1).ToString("0000"), Nama = nama, Alamat = alamat, Hp = hp, Saldo = saldo };
            m_state.Agents[posId + "/" + hp] = agent;
            return agent;
        }

        /// <summary>
        /// The target is a downline's phone number, or its code, alone or leading its info line.
        /// </summary>
        private Agent FindDownline(string posId, Agent agent, string target)
        {
            foreach (string hp in agent.Downlines)
            {
                Agent downline = m_state.Agents[posId + "/" + hp];
                if (hp == NormalizeHp(target) || string.Equals(downline.Kode, target.Split('-')[0].Trim(), StringComparison.OrdinalIgnoreCase))
                    return downline;
            }
            return null;
        }

        /// <summary>
        /// Agen's fields: code, name, address, ID, saldo, stock (deposit tickets waiting), active, a
        /// message, then each downline's info and saldo. The stand-in's bank counts a ticket as
        /// transferred a minute after it was asked for; the message tells of it.
        /// </summary>
        private string AgentInfo(string posId, Agent agent)
        {
            string message = string.Empty;
            for (int i = agent.Tickets.Count; --i >= 0; )
            {
                if (DateTime.Now - agent.Tickets[i].Time < TimeSpan.FromMinutes(1))
                    continue;
                agent.Saldo += agent.Tickets[i].Amount;
                message += "Deposit " + Rp(agent.Tickets[i].Amount) + " sudah masuk. ";
                agent.Tickets.RemoveAt(i);
            }

            List<string> f = new List<string> { agent.Kode, agent.Nama, agent.Alamat, agent.Hp, agent.Saldo.ToString(),
                                                agent.Tickets.Count + " tiket deposit", agent.Aktif.ToString(), message.Trim() };
            foreach (string hp in agent.Downlines)
            {
                Agent d = m_state.Agents[posId + "/" + hp];
                // The status before the name, so a narrow list column still shows it.
                f.Add(d.Kode + " - " + (d.Aktif ? "Aktif" : "Nonaktif") + " - " + d.Nama + " - " + d.Hp);
                f.Add(d.Saldo.ToString());
            }
            return Util.CommonJoin(f.ToArray());
        }

        /// <summary>
        /// New PIN, old PIN. 0 done, 1 the new PIN is not 4 to 6 digits or is one digit repeated or
        /// a run (1234, 9876), 3 the old PIN is wrong.
        /// </summary>
        private static string ChangePin(Agent agent, string[] f)
        {
            string pin = f[0];
            if (f[1] != agent.Pin)
                return "3";

            bool run = pin.Length >= 2 && Math.Abs(pin[1] - pin[0]) <= 1;
            for (int i = 2; run && i < pin.Length; i++)
                run = pin[i] - pin[i - 1] == pin[1] - pin[0];
            if (run || pin.Length < 4 || pin.Length > 6 || !Array.TrueForAll(pin.ToCharArray(), char.IsDigit))
                return "1";
            agent.Pin = pin;
            return "0";
        }

        /// <summary>
        /// Trx id, product code (".period" after it), destination, PIN, customer phone. A
        /// prepaid product costs its price; a bill is paid under its inquiry's trx id and a train
        /// booking under its own trx id, each with their admin fee. The result is kept for
        /// CheckStatus.
        /// </summary>
        private string Purchase(string posId, Agent agent, string[] f)
        {
            long trxId = long.Parse(f[0]);
            string code = f[1].Split('.')[0], destination = f[2];
            Product product = FindProduct(code);
            Bill bill = null;
            Booking booking = null;
            int price = product == null ? 0 : product.Price;

            string error = product == null ? "produk " + code + " tidak tersedia" : Refusal(agent, f[3]);
            if (error == null && product.Category > 200)
            {
                if (!m_state.Bookings.TryGetValue(trxId, out booking))
                    booking = FindBooking(destination);
                error = booking == null ? "kode booking tidak ditemukan" : booking.Paid ? "booking sudah dibayar" :
                        booking.Deadline < DateTime.Now ? "booking sudah kedaluwarsa" : null;
                if (error == null)
                    price += booking.Total;
            }
            else if (error == null && product.Category > 100)
            {
                error = !agent.Bills.TryGetValue(trxId, out bill) || bill.Code != code ? "cek tagihan terlebih dahulu" :
                        Array.Exists(bill.Months, m => m_state.PaidBills.Contains(code + "/" + bill.Destination + "/" + m)) ? "tagihan sudah dibayar" : null;
                if (error == null)
                    price = bill.Total;
            }
            if (error == null && agent.Saldo < price)
                error = "saldo tidak cukup";

            string result;
            if (error != null)
            {
                result = TrxReply(trxId, 2, product == null ? "Transaksi gagal: " + error : product.Desc + " " + destination + " GAGAL: " + error, string.Empty, 0);
            }
            else
            {
                agent.Saldo -= price;
                List<string> rows = new List<string>();
                if (booking != null)
                {
                    booking.Paid = true;
                    rows.AddRange(Itinerary(booking));
                }
                else if (bill != null)
                {
                    foreach (string m in bill.Months)
                        m_state.PaidBills.Add(code + "/" + bill.Destination + "/" + m);
                    agent.Bills.Remove(trxId);
                    rows.AddRange(BillRows(product, bill));
                }
                else
                {
                    // The serial number, or for PLN the token, from the transaction.
                    string digits = (Hash(trxId + destination) % 100000000).ToString("00000000") + (Hash(destination + trxId) % 100000000).ToString("00000000");
                    rows.AddRange(new[] { "Produk", product.Desc, "Tujuan", destination,
                                          product.Category == 2 ? "Token" : "SN", product.Category == 2 ? string.Join("-", digits.Substring(0, 4), digits.Substring(4, 4), digits.Substring(8, 4), digits.Substring(12, 4)) : digits });
                }
                rows.AddRange(new[] { "ID Trx", trxId.ToString(), "Tanggal", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "Agen", agent.Kode, "Harga", Rp(price), "Status", "SUKSES" });
                result = TrxReply(trxId, 0, product.Desc + " " + destination + " SUKSES. Sisa saldo " + Rp(agent.Saldo),
                                  Html("Struk " + new Contact(posId).Name + " - " + product.Desc, rows.ToArray()), price);
            }
            agent.Results[trxId] = result;
            return result;
        }

        /// <summary>
        /// Trx id, date ticks: the stored result, or a failure when the transaction never came.
        /// </summary>
        private static string CheckStatus(Agent agent, string[] f)
        {
            long trxId = long.Parse(f[0]);
            string result;
            return agent.Results.TryGetValue(trxId, out result) ? result :
                   TrxReply(trxId, 2, "Transaksi " + trxId + " tidak ditemukan, saldo tidak terpotong", string.Empty, 0);
        }

        /// <summary>
        /// Product code (".months" after it, 1 when none), customer ID, PIN, trx id. The bill is
        /// computed from the ID and the months: the customer's name, and an amount for each of the
        /// latest months not paid yet; a seventh of the IDs have no bill.
        /// </summary>
        private string CheckBill(Agent agent, string[] f)
        {
            long trxId = long.Parse(f[3]);
            string[] code = f[0].Split('.');
            int months = 1;
            if (code.Length > 1)
                int.TryParse(code[1], out months);
            string id = f[1].Trim();
            Product product = FindProduct(code[0]);

            string error = product == null || product.Category <= 100 || product.Category > 200 ? "produk tagihan tidak tersedia" : Refusal(agent, f[2]);
            List<string> due = new List<string>();
            List<int> amounts = new List<int>();
            for (int i = Math.Max(1, months) - 1; error == null && i >= 0; i--)
            {
                string month = DateTime.Today.AddMonths(-i).ToString("yyyyMM");
                if (m_state.PaidBills.Contains(code[0] + "/" + id + "/" + month))
                    continue;
                due.Add(month);
                amounts.Add(20000 + Hash(month + code[0] + id) % 400 * 1000);
            }
            if (error == null && (due.Count == 0 || Hash(code[0] + id) % 7 == 0))
                error = "tagihan " + id + " tidak ada atau sudah lunas";
            if (error != null)
                return TrxReply(trxId, 2, "Cek tagihan gagal: " + error, string.Empty, 0);

            Bill bill = new Bill { Code = code[0], Destination = id, Name = m_names[Hash(code[0] + id) % m_names.Length],
                                   Months = due.ToArray(), Amounts = amounts.ToArray(), Admin = product.Price * due.Count };
            bill.Total = bill.Admin;
            foreach (int amount in amounts)
                bill.Total += amount;
            agent.Bills[trxId] = bill;
            return TrxReply(trxId, 0, "Tagihan " + product.Desc + " " + id + " a.n. " + bill.Name + ": " + Rp(bill.Total),
                            Html("Tagihan " + product.Desc, BillRows(product, bill)), bill.Total);
        }

        private static string[] BillRows(Product product, Bill bill)
        {
            List<string> rows = new List<string> { "Produk", product.Desc, "ID Pelanggan", bill.Destination, "Nama", bill.Name };
            for (int i = 0; i < bill.Months.Length; i++)
                rows.AddRange(new[] { "Tagihan " + bill.Months[i].Substring(4) + "/" + bill.Months[i].Substring(0, 4), Rp(bill.Amounts[i]) });
            rows.AddRange(new[] { "Biaya Admin", Rp(bill.Admin), "Total", Rp(bill.Total) });
            return rows.ToArray();
        }

        /// <summary>
        /// Target downline (code or phone), amount, PIN.
        /// </summary>
        private string Transfer(string posId, Agent agent, string[] f)
        {
            Agent target = FindDownline(posId, agent, f[0]);
            int amount;
            int.TryParse(f[1].Replace(".", string.Empty), out amount);
            string error = Refusal(agent, f[2]) ?? (target == null ? f[0] + " bukan downline Anda" : amount <= 0 ? "jumlah tidak valid" :
                           agent.Saldo < amount ? "saldo tidak cukup" : null);
            if (error != null)
                return "Transfer deposit gagal: " + error;

            agent.Saldo -= amount;
            target.Saldo += amount;
            return "Transfer deposit " + Rp(amount) + " ke " + target.Kode + " (" + target.Nama + ") berhasil. Sisa saldo " + Rp(agent.Saldo);
        }

        /// <summary>
        /// Amount, PIN. The ticket adds unique digits that tell the transfers apart.
        /// </summary>
        private string DepositTicket(string posId, Agent agent, string[] f)
        {
            int amount;
            int.TryParse(f[0].Replace(".", string.Empty), out amount);
            string error = Refusal(agent, f[1]) ?? (amount < 10000 ? "minimal Rp 10.000" : null);
            if (error != null)
                return "Tiket deposit gagal: " + error;

            amount += m_random.Next(1, 1000);
            agent.Tickets.Add(new Ticket { Amount = amount, Time = DateTime.Now });
            return "Tiket deposit: transfer tepat " + Rp(amount) + " ke rekening BRI 0123-01-" + (Hash(posId) % 1000000).ToString("000000") +
                   "-50-1 a.n. " + new Contact(posId).Name + " dalam 3 jam. Saldo bertambah setelah transfer diterima.";
        }

        /// <summary>
        /// Target downline, "1" or "0", PIN.
        /// </summary>
        private string SetActive(string posId, Agent agent, string[] f)
        {
            Agent target = FindDownline(posId, agent, f[0]);
            string error = Refusal(agent, f[2]) ?? (target == null ? f[0] + " bukan downline Anda" : null);
            if (error != null)
                return "Ubah status downline gagal: " + error;

            target.Aktif = f[1] == "1";
            return "Downline " + target.Kode + " (" + target.Nama + ") sekarang " + (target.Aktif ? "aktif." : "nonaktif.");
        }

        /// <summary>
        /// Name, phone, address, postal code, PIN. The downline starts with saldo 0 and the
        /// default PIN.
        /// </summary>
        private string Register(string posId, Agent agent, string[] f)
        {
            string hp = NormalizeHp(f[1]);
            string error = Refusal(agent, f[4]) ?? (f[0].Trim().Length == 0 || hp.Length < 6 ? "nama dan nomor HP harus diisi" :
                           m_state.Agents.ContainsKey(posId + "/" + hp) ? "nomor " + hp + " sudah terdaftar" : null);
            if (error != null)
                return "Pendaftaran downline gagal: " + error;

            Agent downline = AddAgent(posId, hp, f[0].Trim(), (f[2] + " " + f[3]).Trim(), 0);
            agent.Downlines.Add(hp);
            return "Pendaftaran downline berhasil: " + downline.Kode + " " + downline.Nama + ", HP " + hp + ". PIN awal " + downline.Pin + ".";
        }

        /// <summary>
        /// A plain chat to a POS contact: SALDO and HARGA (product code) are understood.
        /// </summary>
        private string ManualChat(string posId, string userId, string message)
        {
            Agent agent = GetAgent(posId, userId);
            string[] words = message.Trim().ToUpper().Split(' ');
            Product product = words.Length > 1 ? FindProduct(words[1]) : null;
            if (words[0] == "SALDO")
                return "Saldo " + agent.Kode + " (" + agent.Nama + "): " + Rp(agent.Saldo);
            if (words[0] == "HARGA" && words.Length > 1)
                return product == null ? "Produk " + words[1] + " tidak ada." : product.Desc + " (" + product.Code + "): " + Rp(product.Price);
            return "Perintah \"" + message.Trim() + "\" tidak dikenal. Ketik SALDO untuk cek saldo, atau HARGA <kode produk> untuk cek harga.";
        }

        private Booking FindBooking(string code)
        {
            foreach (Booking booking in m_state.Bookings.Values)
                if (string.Equals(booking.Code, code.Trim(), StringComparison.OrdinalIgnoreCase))
                    return booking;
            return null;
        }

        /// <summary>
        /// Adult seats taken in a class of a train on a day, by paid bookings and those still
        /// waiting for payment.
        /// </summary>
        private int SeatsLeft(Train train, string[] kelas, DateTime date)
        {
            int seats = int.Parse(kelas[2]);
            foreach (Booking b in m_state.Bookings.Values)
                if (b.NoKA == train.No && b.SubTipe == kelas[1] && b.Date == date && (b.Paid || b.Deadline > DateTime.Now))
                    seats -= b.Adults;
            return seats;
        }

        /// <summary>
        /// Trx id, vendor, book type, then its data. Type 1 searches the timetable ("ticks|from|
        /// to|adults|infants"), type 2 books from that search's trx id (train number, class
        /// type and subtype, adults, infants, then the passengers), type 3 looks a booking up by its code.
        /// </summary>
        private string Book(string[] f)
        {
            long trxId = long.Parse(f[0]);
            string vendor = f[1];
            switch (f[2])
            {
                case "1": return Schedule(trxId, vendor, f[3].Split('|'));
                case "2": return NewBooking(trxId, vendor, f);
                default:
                {
                    Booking b = FindBooking(f[3]);
                    if (b == null || (!b.Paid && b.Deadline < DateTime.Now))
                        return BookReply(trxId, vendor, 2, 1, "Kode booking " + f[3] + " tidak ditemukan atau sudah kedaluwarsa");
                    // A paid booking shows as its ticket, else with what is left to pay.
                    return BookReply(b.TrxId, vendor, 2, 0, b.Paid ? Html("E-Tiket Kereta Api", Itinerary(b)) : Text(Itinerary(b)) + "####" + Text(Payment(b)));
                }
            }
        }

        /// <summary>
        /// Trains split by char 6, a train's fields by char 7 and its classes by char 8, a class
        /// being type, seats left, subtype, adult and infant fare split by tabs (Kereta's format).
        /// </summary>
        private string Schedule(long trxId, string vendor, string[] q)
        {
            DateTime date = new DateTime(long.Parse(q[0])).Date;
            if (date < DateTime.Today)
                return BookReply(trxId, vendor, 1, 1, "Tanggal keberangkatan sudah lewat");

            List<string> trains = new List<string>();
            foreach (Train t in Train.All)
            {
                int from = Array.IndexOf(t.Stations, q[1]), to = Array.IndexOf(t.Stations, q[2]);
                if (from < 0 || to <= from)
                    continue;
                List<string> classes = new List<string>();
                foreach (string[] k in t.Classes)
                {
                    int fare = t.Fare(k, q[1], q[2]);
                    classes.Add(string.Join("\t", k[0], SeatsLeft(t, k, date).ToString(), k[1], fare.ToString(), (fare / 10).ToString()));
                }
                trains.Add(string.Join("\u0007", t.No, t.Name, t.Times[from], t.Times[to], string.Join("\u0008", classes)));
            }
            if (trains.Count == 0)
                return BookReply(trxId, vendor, 1, 1, "Tidak ada kereta dari " + q[1] + " ke " + q[2]);

            m_state.Searches[trxId] = new Search { Date = date, From = q[1], To = q[2] };
            return BookReply(trxId, vendor, 1, 0, string.Join("\u0006", trains));
        }

        /// <summary>
        /// Infants pay a tenth of the adult fare and take no seat; the booking waits three hours
        /// for payment. Answered with the itinerary, "####", then what to pay.
        /// </summary>
        private string NewBooking(long trxId, string vendor, string[] f)
        {
            Search search;
            if (!m_state.Searches.TryGetValue(trxId, out search))
                return BookReply(trxId, vendor, 2, 1, "Sesi pencarian tidak ditemukan, silakan cari jadwal lagi");

            Train train = Train.Find(f[3]);
            string[] kelas = train == null ? null : train.FindClass(f[5]);
            int adults = int.Parse(f[6]), count = (f.Length - 8) / 4;
            string error = kelas == null ? "Kereta atau kelas tidak ditemukan" :
                           adults < 1 || adults > count || count - adults > adults ? "Jumlah penumpang tidak sesuai" : null;
            for (int i = 8; error == null && i < f.Length; i += 4)
                if (f[i].Trim().Length == 0)
                    error = "Nama penumpang belum diisi";
            if (error == null && SeatsLeft(train, kelas, search.Date) < adults)
                error = "Kursi tidak cukup, tersisa " + SeatsLeft(train, kelas, search.Date);
            if (error != null)
                return BookReply(trxId, vendor, 2, 1, error);

            char[] code = new char[6];
            do
                for (int i = 0; i < code.Length; i++)
                    code[i] = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[m_random.Next(32)];
            while (FindBooking(new string(code)) != null);

            int fare = train.Fare(kelas, search.From, search.To);
            Booking b = new Booking { TrxId = trxId, Code = new string(code), NoKA = train.No, SubTipe = kelas[1], Date = search.Date, From = search.From,
                                      To = search.To, Adults = adults, Passengers = new string[count * 4],
                                      Total = adults * fare + (count - adults) * (fare / 10), Deadline = DateTime.Now.AddHours(3) };
            Array.Copy(f, 8, b.Passengers, 0, count * 4);
            m_state.Bookings[trxId] = b;
            return BookReply(trxId, vendor, 2, 0, Text(Itinerary(b)) + "####" + Text(Payment(b)));
        }

        private static string[] Itinerary(Booking b)
        {
            Train t = Train.Find(b.NoKA);
            List<string> rows = new List<string> {
                "Kode Booking", b.Code, "Kereta", t.Name + " (" + t.No + ")", "Kelas", t.FindClass(b.SubTipe)[0] + " (" + b.SubTipe + ")",
                "Berangkat", b.From + ", " + b.Date.ToString("dd/MM/yyyy") + " " + t.Times[Array.IndexOf(t.Stations, b.From)],
                "Tiba", b.To + " " + t.Times[Array.IndexOf(t.Stations, b.To)] };
            for (int i = 0; i < b.Passengers.Length / 4; i++)
                rows.AddRange(new[] { "Penumpang " + (i + 1), b.Passengers[i * 4] + (i < b.Adults ? " (Dewasa, " : " (Bayi, ") + b.Passengers[i * 4 + 3] + ")" });
            return rows.ToArray();
        }

        private static string[] Payment(Booking b)
        {
            int admin = FindProduct("KAI").Price;
            return new[] { "Harga Tiket", Rp(b.Total), "Biaya Admin", Rp(admin), "Total Bayar", Rp(b.Total + admin),
                           "Bayar Sebelum", b.Deadline.ToString("dd/MM/yyyy HH:mm") };
        }
    }
}
