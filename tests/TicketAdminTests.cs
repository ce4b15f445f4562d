/*
 * Drives two WinForms user controls through their child controls, found by name or type, and
 * checks the messages collected by Popups within each using block. The booking test builds trains
 * from a delimited string, picks a class and fills passenger names before reading the booking
 * record. The PIN test enters two differing PINs and clicks send.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector.BRIMENIX;
using welsalor;
using welsalor.BRIMENIX;
using Xunit;

namespace Tests
{
    public class TicketAdminTests
    {
        /// <summary>
        /// Depth-first walk that yields every descendant of c, each before its own children, but
        /// not c itself.
        /// </summary>
        static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in All(child))
                    yield return d;
            }
        }

        [Fact]
        public void BookingSendsChosenClassAndOnePassengerPerAdultAndInfant()
        {
            ChatApiTests.InitStorage();
            // Trains split by char 6, train fields by char 7, classes by char 8, class fields by tab.
            string kelas = (char)8 + "EKO\t10\tC\t90000\t0";
            Kereta[] trains = Kereta.TryDeserialize(
                "10\aARGO\a08:00\a11:00\aEKS\t5\tA\t300000\t0" + kelas + (char)6 +
                "20\aSERAYU\a09:00\a14:00\aBIS\t3\tB\t150000\t0");
            var book = new uc_Book(42, trains, 2, 1);

            var rows = All(book).OfType<uc_KelasKereta>().ToList();
            Assert.Equal(3, rows.Count);
            using (var shown = new Popups())
            {
                // Nothing is chosen and no names are filled yet, so this yields null.
                Assert.Null(book.GetBookData());
                rows[0].Selected = true;
                rows[2].Selected = true;
                // Selecting a second row clears the first, so at most one class stays chosen.
                Assert.False(rows[0].Selected);
                Assert.Null(book.GetBookData());
                Assert.Equal(new[] { "Kelas kereta belum dipilih", "Nama penumpang belum diisi" }, shown);
            }
            Assert.Empty(book.Controls.Find("tbNama3", true));
            for (int i = 0; i < 3; i++)
                book.Controls.Find("tbNama" + i, true)[0].Text = "P" + i;

            string[] f = Util.CommonSplit(book.GetBookData());
            Assert.Equal(new[] { "20", "BIS", "B", "2", "1", "P0" }, f.Take(6));
            // Five leading fields plus four per passenger; three passengers give 17, and the third
            // name sits at 5 + 4 * 2 = 13.
            Assert.Equal(5 + 4 * 3, f.Length);
            Assert.Equal("P2", f[13]);
        }

        [Fact]
        public void ChangePinRefusesMismatchedPins()
        {
            using (var shown = new Popups())
            using (var form = new Form())
            {
                var uc = new uc_ChangePIN();
                form.Controls.Add(uc);
                // Shown so the button is visible, since PerformClick raises Click only on a
                // selectable button.
                form.Show();
                uc.Controls.Find("tbNewPin", true)[0].Text = "123456";
                uc.Controls.Find("tbConfirm", true)[0].Text = "123465";
                ((Button)uc.Controls.Find("btnSend", true)[0]).PerformClick();
                Assert.Equal("Konfirmasi PIN baru tidak sama", shown.Single());
            }
        }
    }
}
