using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector;
using welsalor;
using Xunit;

namespace Tests
{
    public class PosWindowTests
    {
        static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Opens the tab whose content is T and returns that content.
        /// </summary>
        static T OpenTab<T>(TrxForm form) where T : Control
        {
            var tabs = Find<CustomTabControl>(form, "tabTrx");
            CustomTabPage page = tabs.Controls.OfType<CustomTabPage>().First(p => p.Content is T);
            tabs.SelectTab(page);
            return (T)page.Content;
        }

        /// <summary>
        /// While a PIN form is modal, types the next PIN into it and presses OK, until none is left.
        /// </summary>
        static void AnswerPins(params string[] pins)
        {
            var queue = new Queue<string>(pins);
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                TrxPinForm pin = Application.OpenForms.OfType<TrxPinForm>().FirstOrDefault(f => f.Visible);
                if (pin == null)
                    return;
                Find<TextBox>(pin, "txtPin").Text = queue.Dequeue();
                Find<Button>(pin, "btnOK").PerformClick();
                if (queue.Count == 0)
                    timer.Dispose();
            };
            timer.Start();
        }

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

            var shown = new List<string>();
            var old = Popup.Show;
            Popup.Show = (text, icon) => shown.Add(text);
            try
            {
                AnswerPins("", "1234");
                Find<Button>(prepaid, "btnProcess").PerformClick();
            }
            finally { Popup.Show = old; }
            Assert.Equal(new[] { "PIN belum diisi" }, shown);

            form.SetTrxSent();
            TrxData td = form.ContactServer.GetHistory().GetList().Single();
            Assert.Equal("081234567890", td.Destination);
            form.SetTrx(new TrxResult(new[] { td.TrxId.ToString(), "0", "Pulsa 10rb sukses", "<b>STRUK</b>", "10500" }));

            var history = OpenTab<uc_History>(form);
            ListViewItem row = Find<ListView>(history, "lvHistory").Items.Cast<ListViewItem>().Single();
            Assert.Equal("SUKSES", row.SubItems[4].Text);
            HtmlForm receipt = Application.OpenForms.OfType<HtmlForm>().Last();
            Assert.Equal("<html><body style='font-family:Arial'><b>STRUK</b></body></html>", Find<uc_Html>(receipt, "htmlHost").DocumentText);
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
            AnswerPins("4321");
            Find<Button>(postpaid, "btnProcess").PerformClick();

            InqData inq = postpaid.InqData;
            Assert.Equal("0812999", inq.HpCustomer);
            Assert.Null(inq.Period);
            form.SetCheckBill(new TrxResult(new[] { inq.TrxId.ToString(), "1", "Tagihan", "<html>TAGIHAN 150000</html>" }));
            uc_CheckBill bill = postpaid.Controls.OfType<uc_CheckBill>().Single();
            Assert.Equal("<html>TAGIHAN 150000</html>", Find<uc_Html>(bill, "htmlBill").DocumentText);

            AnswerPins("4321");
            Find<Button>(bill, "btnPay").PerformClick();
            Assert.Null(bill.Parent);
            form.SetTrxSent();
            TrxData paid = form.ContactServer.GetHistory().FindTrxById(inq.TrxId);
            Assert.Equal("530000123456", paid.Destination);
            Assert.Equal("PENDING", paid.GetStatus());
        }
    }
}
