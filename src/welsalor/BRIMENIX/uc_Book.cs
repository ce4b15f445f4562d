/*
 * Builds a scrollable booking screen from a train search, placing each row and field at a running
 * y offset. Each train gets a heading with a selectable row per class, followed by a block of
 * fields per passenger. On Pesan, the chosen class and the passenger fields are joined into one
 * separated string. That string is sent as a book request, under the transaction id given at
 * construction, through the hosting TrxForm's ContactServer while the form shows progress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector.BRIMENIX;

namespace welsalor.BRIMENIX
{
    /// <summary>
    /// Second booking step: pick one class of one train and enter the passengers, adults first,
    /// then infants.
    /// </summary>
    public class uc_Book : UserControl
    {
        private readonly long m_trxId;
        /// <summary>
        /// Passenger indexes below this count are adults; it also splits the total into the adult
        /// and infant counts of the request.
        /// </summary>
        private readonly int m_adults;
        /// <summary>
        /// This list is shared with every class row, and GetBookData takes the selected row from
        /// it.
        /// </summary>
        private readonly List<uc_KelasKereta> m_listKelas = new List<uc_KelasKereta>();
        /// <summary>
        /// The four arrays run in parallel, with one slot per passenger, adults first and then
        /// infants.
        /// </summary>
        private readonly TextBox[] m_nama;
        private readonly DateTimePicker[] m_tglLahir;
        private readonly TextBox[] m_hp;
        private readonly TextBox[] m_noKtp;
        private Panel pnlContent;
        private Panel pnlBottom;
        private Button btnBack;
        private Button btnBook;

        public uc_Book(long trxId, Kereta[] trains, int adults, int infants)
        {
            InitializeComponent();
            m_trxId = trxId;
            m_adults = adults;

            // Running vertical offset: each train heading takes 25, each class row its height plus
            // 2, and 10 separates one train from the next.
            int y = 10;
            foreach (Kereta ka in trains)
            {
                AddLabel(ka.NamaKA + " (" + ka.NoKA + ")   " + ka.JamBerangkat + " - " + ka.JamDatang, 10, y, true);
                y += 25;
                foreach (Kelas kelas in ka.Kelas)
                {
                    // The row adds itself to the shared list, so checking it unchecks the others.
                    uc_KelasKereta row = new uc_KelasKereta(m_listKelas, ka, kelas);
                    row.Location = new Point(10, y);
                    pnlContent.Controls.Add(row);
                    y += row.Height + 2;
                }
                y += 10;
            }

            int n = adults + infants;
            m_nama = new TextBox[n];
            m_tglLahir = new DateTimePicker[n];
            m_hp = new TextBox[n];
            m_noKtp = new TextBox[n];
            for (int i = 0; i < n; i++)
            {
                // With 2 adults and 1 infant, indexes 0 and 1 read Penumpang Dewasa 1 and 2, and
                // index 2 reads Bayi 1, since 2 - 2 + 1 = 1.
                AddLabel(i < adults ? "Penumpang Dewasa " + (i + 1) : "Bayi " + (i - adults + 1), 10, y, true);
                y += 25;
                // Labels sit 3 below the top of their boxes so the text lines up with the box.
                AddLabel("Nama", 20, y + 3, false);
                m_nama[i] = AddBox("tbNama" + i, 110, y, 200);
                AddLabel("Tgl Lahir", 320, y + 3, false);
                m_tglLahir[i] = new DateTimePicker
                {
                    Format = DateTimePickerFormat.Custom,
                    CustomFormat = "dd-MM-yyyy",
                    Location = new Point(400, y),
                    Size = new Size(130, 22)
                };
                pnlContent.Controls.Add(m_tglLahir[i]);
                y += 30;
                AddLabel("No HP", 20, y + 3, false);
                m_hp[i] = AddBox("tbHp" + i, 110, y, 200);
                AddLabel("No KTP", 320, y + 3, false);
                m_noKtp[i] = AddBox("tbNoKtp" + i, 400, y, 130);
                // Each passenger block takes 25 + 30 + 40 = 95 of height.
                y += 40;
            }
        }

        private void AddLabel(string text, int x, int y, bool bold)
        {
            pnlContent.Controls.Add(new Label
            {
                AutoSize = true,
                Text = text,
                Location = new Point(x, y),
                Font = bold ? new Font(Font, FontStyle.Bold) : Font
            });
        }

        private TextBox AddBox(string name, int x, int y, int width)
        {
            TextBox tb = new TextBox
            {
                Name = name,
                Location = new Point(x, y),
                Width = width
            };
            pnlContent.Controls.Add(tb);
            return tb;
        }

        /// <summary>
        /// The book request's data: train number, class type and sub type, the adult and infant
        /// counts, then four fields for each passenger. Null, after telling the user, when no
        /// class is chosen or a name is missing.
        /// </summary>
        internal string GetBookData()
        {
            // Find returns null when no row is selected.
            uc_KelasKereta chosen = m_listKelas.Find(k => k.Selected);
            if (chosen == null)
            {
                Popup.Error("Kelas kereta belum dipilih");
                return null;
            }

            // Only the name is required. Phone and ID number may be empty, and the birth date
            // always carries the picker's current value.
            Penumpang[] penumpang = new Penumpang[m_nama.Length];
            for (int i = 0; i < penumpang.Length; i++)
            {
                string nama = m_nama[i].Text.Trim();
                if (nama.Length == 0)
                {
                    Popup.Error("Nama penumpang belum diisi");
                    return null;
                }
                penumpang[i] = new Penumpang
                {
                    Nama = nama,
                    TglLahir = m_tglLahir[i].Value.ToString("dd-MM-yyyy"),
                    HP = m_hp[i].Text.Trim(),
                    NoKTP = m_noKtp[i].Text.Trim()
                };
            }

            // Five header fields come first, then four per passenger: with 3 passengers the array
            // holds 5 + 12 = 17 entries, filled from index 5 by Penumpang.CopyTo.
            string[] data = new string[5 + 4 * penumpang.Length];
            data[0] = chosen.Kereta.NoKA;
            data[1] = chosen.Kelas.Tipe;
            data[2] = chosen.Kelas.SubTipe;
            data[3] = m_adults.ToString();
            // Infants are the passengers beyond the adult count, for example 3 - 2 = 1.
            data[4] = (penumpang.Length - m_adults).ToString();
            Penumpang.CopyTo(data, 5, penumpang);
            // The fields are joined with Util's common separator into the single string sent as
            // book data.
            return Util.CommonJoin(data);
        }

        private void btnBook_Click(object sender, EventArgs e)
        {
            string data = GetBookData();
            if (data == null)
                return;

            // Outside a TrxForm the click does nothing beyond checking the data.
            TrxForm formTrx = FindForm() as TrxForm;
            if (formTrx != null)
            {
                // Progress is shown before the request is sent.
                formTrx.ShowProgress(null, 24000, null);
                // Vendor 1 is BRIMENIX, book type 2 the booking itself.
                formTrx.ContactServer.Book(m_trxId, 1, 2, data);
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // Disposing removes this control from its parent, which is how going back works here.
            Dispose();
        }

        private void InitializeComponent()
        {
            this.pnlContent = new System.Windows.Forms.Panel();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnBook = new System.Windows.Forms.Button();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlContent
            // 
            this.pnlContent.AutoScroll = true;
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.TabIndex = 0;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnBack);
            this.pnlBottom.Controls.Add(this.btnBook);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(584, 50);
            this.pnlBottom.TabIndex = 1;
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.Color.DarkBlue;
            this.btnBack.FlatAppearance.BorderSize = 0;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
            this.btnBack.ForeColor = System.Drawing.Color.White;
            this.btnBack.Location = new System.Drawing.Point(10, 8);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(123, 33);
            this.btnBack.TabIndex = 0;
            this.btnBack.Text = "<    Kembali";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnBook
            // 
            this.btnBook.BackColor = System.Drawing.Color.DarkBlue;
            this.btnBook.FlatAppearance.BorderSize = 0;
            this.btnBook.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBook.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
            this.btnBook.ForeColor = System.Drawing.Color.White;
            this.btnBook.Location = new System.Drawing.Point(146, 8);
            this.btnBook.Name = "btnBook";
            this.btnBook.Size = new System.Drawing.Size(166, 33);
            this.btnBook.TabIndex = 1;
            this.btnBook.Text = "Pesan    >";
            this.btnBook.UseVisualStyleBackColor = false;
            this.btnBook.Click += new System.EventHandler(this.btnBook_Click);
            // 
            // uc_Book
            // 
            this.Controls.Add(this.pnlContent);
            this.Controls.Add(this.pnlBottom);
            this.Font = new System.Drawing.Font("Arial", 9.75F);
            this.Name = "uc_Book";
            this.Size = new System.Drawing.Size(584, 400);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
