/*
 * Drives the POS transaction window with no server. Each test opens TrxForm for a POS contact with
 * one product row and fills a tab. PIN forms are answered through AnswerDialogs. The replies are
 * then fed in by calling SetTrxSent, SetTrx, SetCheckBill or SetBook directly, and the test checks
 * the history and the controls that appear.
 */
using System.Linq;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector;
using welsalor;
using welsalor.BRIMENIX;
using Xunit;
using static Tests.Helper;

namespace Tests
{
    public class PosWindowTests
    {
        /// <summary>
        /// The product strings are passed through unchanged as a single product row for the window.
        /// </summary>
        static TrxForm Open(string posId, params string[] product)
        {
            ChatApiTests.InitStorage();
            TrxForm form = TrxForm.Get(new Contact(posId));
            form.SetProduct(new[] { new Product(product, 0) });
            return form;
        }

        [Fact]
        public void PurchaseRefusesEmptyPinThenLandsInHistoryWithReceipt()
        {
            TrxForm form = Open("pulsa_1", "TELKOMSEL", "Pulsa 10rb", "S10", "10500", "1");
            var prepaid = OpenTab<uc_TrxPrepaid>(form);
            Find<ComboBox>(prepaid, "cbProductType").SelectedIndex = 0;
            Find<TextBox>(prepaid, "txtDestination").Text = "081234567890";

            using (var shown = new Popups())
            {
                // The empty PIN is refused with one popup. The next PIN form gets 1234, and the
                // purchase then goes through.
                using (AnswerDialogs("", "1234"))
                    Click(prepaid, "btnProcess");
                Assert.Equal(new[] { "PIN belum diisi" }, shown);
            }

            // Once the send is marked done, the POS contact's history holds exactly one
            // transaction, carrying the typed destination.
            form.SetTrxSent();
            TrxData td = form.ContactServer.GetHistory().GetList().Single();
            Assert.Equal("081234567890", td.Destination);
            // The reply's first field is the stored transaction's own id, so it updates that
            // entry, and its receipt HTML opens an HtmlForm.
            form.SetTrx(new TrxResult(new[] { td.TrxId.ToString(), "0", "Pulsa 10rb sukses", "<b>STRUK</b>", "10500" }));

            var history = OpenTab<uc_History>(form);
            ListViewItem row = Find<ListView>(history, "lvHistory").Items.Cast<ListViewItem>().Single();
            // Column 4 of the history row holds the status text.
            Assert.Equal("SUKSES", row.SubItems[4].Text);
            HtmlForm receipt = Application.OpenForms.OfType<HtmlForm>().Last();
            Assert.Equal("<html><body style='font-family:Arial'><b>STRUK</b></body></html>", Find<uc_Html>(receipt, "htmlHost").DocumentText);
            // Closed so the receipt window does not stay open into later tests.
            receipt.Close();
        }

        [Fact]
        public void CheckedBillIsShownThenPaidUnderItsTrxId()
        {
            TrxForm form = Open("listrik_1", "PLN", "PLN Pascabayar", "PLNPASCA", "2500", "101");
            var postpaid = OpenTab<uc_TrxPostpaid>(form);
            Find<ComboBox>(postpaid, "cbProductType").SelectedIndex = 0;
            Find<TextBox>(postpaid, "txtDestination").Text = "530000123456";
            Find<TextBox>(postpaid, "tbHpCustomer").Text = "0812999";
            using (AnswerDialogs("4321"))
                Click(postpaid, "btnProcess");

            InqData inq = postpaid.InqData;
            Assert.Equal("0812999", inq.HpCustomer);
            // No period was set on this inquiry.
            Assert.Null(inq.Period);
            // The bill reply reuses the inquiry's TrxId, and a uc_CheckBill appears inside the
            // postpaid tab.
            form.SetCheckBill(new TrxResult(new[] { inq.TrxId.ToString(), "1", "Tagihan", "<html>TAGIHAN 150000</html>" }));
            uc_CheckBill bill = postpaid.Controls.OfType<uc_CheckBill>().Single();
            Assert.Equal("<html>TAGIHAN 150000</html>", Find<uc_Html>(bill, "htmlBill").DocumentText);

            using (AnswerDialogs("4321"))
                Click(bill, "btnPay");
            // Paying removes the bill control from the tab.
            Assert.Null(bill.Parent);
            form.SetTrxSent();
            TrxData paid = form.ContactServer.GetHistory().FindTrxById(inq.TrxId);
            Assert.Equal("530000123456", paid.Destination);
            // The payment is stored under the inquiry's TrxId and stays PENDING, since no result
            // is fed in.
            Assert.Equal("PENDING", paid.GetStatus());
        }

        [Fact]
        public void BookingStaysOnScreenWhenThePinIsCancelledThenIsPaid()
        {
            TrxForm form = Open("kai_1", "BRIMENIX", "Tiket Kereta", "KAI", "0", "201");
            Click(OpenTab<uc_Ticket>(form), "btnBrimenix");
            // The booking's first field, 77, later appears as both the transaction id and the
            // destination.
            form.SetBook(new BookResult(new[] { "77", "1", "2", "0", "ARGO 08:00####Rp 300.000" }));
            uc_BookResult booking = form.Controls.OfType<uc_BookResult>().Single();

            // A null PIN cancels the PIN form, and the booking stays on screen for another try.
            using (AnswerDialogs((string)null))
                Click(booking, "btnPay");
            Assert.False(booking.IsDisposed);
            using (AnswerDialogs("1234"))
                Click(booking, "btnPay");
            Assert.True(booking.IsDisposed);
            form.SetTrxSent();
            Assert.Equal("77", form.ContactServer.GetHistory().FindTrxById(77).Destination);
        }
    }
}
