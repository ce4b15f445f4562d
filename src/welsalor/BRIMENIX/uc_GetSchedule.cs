/*
 * Collects a one-way train query (departure date, origin and destination station, adult and infant
 * counts) or a typed booking code. Either one is sent as a Book request through the enclosing
 * TrxForm's ContactServer under a fresh transaction id. Choosing a city fills the matching station
 * combo box from static tables built once per process and matched by list index. When a reply
 * arrives, SetBook turns its data into Kereta records and docks a new uc_Book on the form, passing
 * the stored id and the passenger counts the combo boxes show at that moment.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector;
using static ChatAPI.DataStorage;

namespace welsalor.BRIMENIX
{
    public partial class uc_GetSchedule : UserControl
    {
        #region Static Data

        /// <summary>
        /// Cities in the order both city combo boxes show them; a city's index here is also the
        /// index of its station group in m_station.
        /// </summary>
        static private string[] m_city = ("BANDUNG,BANJAR,BANYUMAS,BANYUWANGI,BATANG,BATURAJA,BEKASI,BINJAI,BLITAR,BLORA,BOGOR,BOJONEGORO,BOYOLALI,BREBES,CIAMIS,CIANJUR,CIKAMPEK,CILACAP,CILEGON,CIREBON,DELI SERDANG,DEMAK,DENPASAR,GARUT,GOMBONG,GROBOGAN,INDRAMAYU,JAKARTA,JATIBARANG,JEMBER,JOMBANG,KARAWANG,KEBUMEN,KEDIRI,KENDAL,KISARAN,KLATEN,KOTABUMI,KUTOARJO,LAHAT,LAMONGAN,LAMPUNG,LEBAK,LUBUK LINGGAU,LUMAJANG,MADIUN,MAGETAN,MALANG,MEDAN,MOJOKERTO,MUARA ENIM,NGANJUK,NGAWI,PALEMBANG,PASURUAN,PEKALONGAN,PEMALANG,PEMATANG SIANTAR,PONOROGO,PRABUMULIH,PROBOLINGGO,PURWAKARTA,PURWOKERTO,PURWOREJO,RANTAU PRAPAT,SEMARANG,SERANG,SERDANG BEDAGAI,SIDOARJO,SOLO,SRAGEN,SUBANG,SUKABUMI,SURABAYA,TANGERANG,TANJUNG BALAI,TASIKMALAYA,TEGAL,TULUNGAGUNG,YOGYAKARTA".Split(new char[] { ',' }));
        /// <summary>
        /// One station array per city, built in the static constructor.
        /// </summary>
        static private string[][] m_station;

        /// <summary>
        /// Runs once before the type is first used, so every instance shares the same station
        /// tables.
        /// </summary>
        static uc_GetSchedule()
        {
            // Groups are separated by '|' and the stations within a group by ','. The i-th group
            // belongs to the i-th entry of m_city, and there must be at least as many groups as
            // cities, because the loop below takes one group per city.
            string[] csv_stations = "BANDUNG,CICALENGKA,CIKADONGDONG,CIMAHI,GEDEBAGE,HAURPUGUR,KIARACONDONG,PADALARANG,RANCAEKEK,RENDEH|BANJAR,LANGEN|KARANGSARI,KEBASEN,KEMRANJEN,NOTOG,SUMPIUH,TAMBAK|BANYUWANGIBARU,GLENMORE,KALIBARU,KALISETAIL,KARANGASEM,ROGOJAMPI,SUMBERWADUNG,TEMUGURUH|BATANG,UJUNGNEGORO|BATURAJA,PANINJAWAN|BEKASI|BINJAI|BLITAR,GARUM,KESAMBEN,TALUN,WLINGI|CEPU,DOPLANG,RANDUBLATUNG|BATU TULIS,BOGOR,CIGOMBONG,MASENG,PARUNGPANJANG|BOJONEGORO,KALITIDU,SUMBERREJO|TELAWA|BREBES,BULAKAMBA,BUMIAYU,KETANGGUNGAN,KETANGGUNGAN BARAT,KRETEK,LARANGAN,LARANGAN,LINGGAPURA,PATUGURAN,SONGGOM,TANJUNG|BANJARSARI,CIAMIS|CIANJUR,CIBEBER,CILAKU,LAMPEGAN|CIKAMPEK|CILACAP,CIPARI,GANDRUNGMANGUN,GUMILIR,JERUKLEGI,KAWUNGANTEN,KROYA,LEBENG,MAOS,MELUWUNG,SIDAREJA,SIKAMPUH|CILEGON,MERAK|ARJAWINANGUN,BABAKAN,CILEDUG,CIREBON,CIREBONPRUJAKAN,KARANGSUWUNG,LOSARI,LUWUNG,SINDANGLAUT,WARUDUWUR|LUBUKPAKAM|BRUMBUNG|DENPASAR|CIBATU,CIPEUNDEUY,LEBAKJERO,LELES,NAGREG,WARUNG BANDREK|GOMBONG,IJO|GUNDIH,KARANGJATI,KEDUNGJATI,KRADENAN,NGROMBO|CILEGEH,HAURGEULIS,JATIBARANG,KADOKANGANGABUS,KERTASEMAYA,TERISI|GAMBIR,JAKARTA KOTA,JATINEGARA,MANGGARAI,PASAR SENEN,TANAH ABANG,TANJUNG PRIUK|BANGODUWA|JATIROTO,JEMBER,KALISAT,RAMBIPUJI,TANGGUL|JOMBANG,SEMBUNG|KARAWANG|KARANGANYAR,KEBUMEN,KUTOWINANGUN,PREMBUN,SRUWENG,WONOSARI|KEDIRI,PAPAR|KALIBODRI,KALIWUNGU,WELERI|KISARAN|KLATEN,SROWOT|MARTAPURA|KUTOARJO|BUNGAMAS,LAHAT,SAUNGNAGA,TEBINGTINGGI|BABAT,LAMONGAN|BEKRI,BLAMBANGANUMPU,GIHAM,KOTABUMI,TANJUNGKARANG,TULUNGBUYUT|RANGKAS BITUNG|KOTAPADANG,LUBUK LINGGAU,MUARASALING|KLAKAH|CARUBAN,MADIUN,PARON,SARADAN|BARAT|BLIMBING,KEPANJEN,LAWANG,MALANG,MALANG KOTA LAMA,SUMBERPUCUNG|AEKLOBA,BAJALINGGEI,BANDARKALIPAH,BANDARTINGGI,BATANGKUIS,DOLOKMERANGIR,HENGELO,LIMAPULUH,MEDAN,MEMBANGMUDA,PADANGHALABAN,PAMINGKE,PERBAUNGAN,PERLANAAN,PULURAJA,SEI BEJANGKAR,TEBING TINGGI|MOJOKERTO|MUARA ENIM,UJANMAS|BAGOR,BARON,KERTOSONO,NGANJUK,WILANGAN|GENENG,KEDUNGGALAR,WALIKUKUN|KERTAPATI|BANGIL,GRATI,PASURUAN|BOJONG,KRENGSENG,PEKALONGAN,PLABUAN,SRAGI|COMAL,PEMALANG,PETARUKAN|SIANTAR|BABADAN|BLIMBINGPENDOPO,GUNUNGMEGANG,PRABUMULIH|PROBOLINGGO|PLERED,PURWAKARTA|PURWOKERTO|JENAR|MERBAU,RANTAU PRAPAT|SEMARANGPONCOL,SEMARANGTAWANG|SERANG|RAMPAH|GEDANGAN,KRIAN,SEPANJANG,SIDOARJO,WARU|PURWOSARI,SOLOBALAPAN,SOLOJEBRES|KEBONROMO,KEDUNGBANTENG,MASARAN,SRAGEN|CIPUNEGARA,PEGADENBARU,TANJUNGRASA|CIBADAK,CICURUG,CIREUNGAS,CISAAT,GANDASOLI,KARANG TENGAH,PARUNGKUDA,SUKABUMI|SURABAYA GUBENG,SURABAYA PASAR TURI,WONOKROMO|TANGERANG|TANJUNGBALAI|AWIPARI,CIAWI,MANONJAYA,RAJAPOLAH,TASIKMALAYA|PRUPUK,SLAWI,TEGAL|NGUNUT,TULUNGAGUNG|BRAMBANAN,LEMPUYANGAN,SENTOLO,WATES,YOGYAKARTA".Split(new char[] { '|' });
            m_station = new string[m_city.Length][];
            for (int i = 0; i < m_station.Length; ++i)
            {
                m_station[i] = csv_stations[i].Split(new char[] { ',' });
            }
        }

        #endregion

        /// <summary>
        /// Id of the latest Book request sent from this control; it stays zero until a request is
        /// sent, and SetBook returns null while it is zero.
        /// </summary>
        private long m_trxId;

        public uc_GetSchedule()
        {
            InitializeComponent();
            cbSrcCity.Items.AddRange(m_city);
            cbDestCity.Items.AddRange(m_city);
            // Departure defaults to this time tomorrow.
            dtGo.Value = System.DateTime.Now.AddDays(1);
            // Index 0 selects "1" adult here and "0" infants below, so the counts start at 1 and
            // 0.
            cbAdult.SelectedIndex = 0;
            cbBaby.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns null and adds nothing when the reply data cannot be read as Kereta records or no
        /// request has been sent. Otherwise the new uc_Book fills the form and is brought to the
        /// front, and the adult and infant counts are read from the combo boxes now, not taken from
        /// the request.
        /// </summary>
        internal uc_Book SetBook(BookResult result)
        {
            ChatAPI.Connector.BRIMENIX.Kereta[] data = ChatAPI.Connector.BRIMENIX.Kereta.TryDeserialize(result.Data);
            if (data == null || m_trxId == 0)
            {
                return null;
            }

            uc_Book book = new uc_Book(m_trxId, data, Convert.ToInt32(cbAdult.SelectedItem), Convert.ToInt32(cbBaby.SelectedItem));
            book.Dock = DockStyle.Fill;
            FindForm().Controls.Add(book);
            book.BringToFront();
            return book;
        }

        private void cbSrcCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared; returning then keeps the current
            // station list.
            if (cbSrcCity.SelectedIndex < 0)
            {
                return;
            }

            // Clearing first stops the previous city's stations from staying in the list.
            cbSrcSt.Items.Clear();
            cbSrcSt.Items.AddRange(m_station[cbSrcCity.SelectedIndex]);
        }

        /// <summary>
        /// Same as the origin handler, for the destination pair.
        /// </summary>
        private void cbDestCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbDestCity.SelectedIndex < 0)
            {
                return;
            }

            cbDestSt.Items.Clear();
            cbDestSt.Items.AddRange(m_station[cbDestCity.SelectedIndex]);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // Disposes the container this control sits in, which also disposes this control along
            // with it.
            Parent.Dispose();
        }
        
        private void btnNext_Click(object sender, EventArgs e)
        {
            // 'as string' yields null when no station is selected, and the check turns that into a
            // message.
            string src_st = cbSrcSt.SelectedItem as string;
            if (src_st == null)
            {
                MessageBox.Show("Stasiun Asal belum dipilih");
                return;
            }

            string dest_st = cbDestSt.SelectedItem as string;
            if (dest_st == null)
            {
                MessageBox.Show("Stasiun Tujuan belum dipilih");
                return;
            }

            int adult = Convert.ToInt32(cbAdult.SelectedItem);
            int baby = Convert.ToInt32(cbBaby.SelectedItem);

            // Each infant needs an adult: 2 adults with 2 infants passes, 1 adult with 2 infants
            // is refused.
            if (adult < baby)
            {
                MessageBox.Show("Jumlah penumpang dewasa tidak boleh lebih kecil dari jumlah bayi");
                return;
            }

            // Nothing is sent when the control is not hosted in a TrxForm.
            TrxForm formTrx = FindForm() as TrxForm;
            if (formTrx != null)
            {
                // The payload has five '|'-separated fields: departure ticks, origin station,
                // destination station, adults and infants; 2 adults with 1 infant end it with
                // "|2|1".
                string csv = dtGo.Value.Ticks.ToString() + "|" + src_st + "|" + dest_st + "|" + adult.ToString() + "|" + baby.ToString();
                formTrx.ShowProgress(null, 24000, null);
                // A new id is stored before sending so that SetBook can use it when the reply
                // arrives.
                m_trxId = Util.UniqueId;
                formTrx.ContactServer.Book(m_trxId, 1, 1, csv);
            }
        }

        private void btnShowBookingCode_Click(object sender, EventArgs e)
        {
            // Spaces are removed anywhere in the text, so "AB 12" is sent as "AB12"; blank or
            // all-space input does nothing.
            string bookingCode = tbBookingCode.Text.Replace(" ", null);
            if (bookingCode.Length == 0)
            {
                return;
            }

            TrxForm formTrx = FindForm() as TrxForm;
            if (formTrx != null)
            {
                formTrx.ShowProgress(null, 24000, null);
                m_trxId = Util.UniqueId;
                // Differs from the schedule request only in its third argument, 3 instead of 1,
                // and in sending the bare code as the payload.
                formTrx.ContactServer.Book(m_trxId, 1, 3, bookingCode);
            }
        }
    }
}
