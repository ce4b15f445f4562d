/*
 * Runs the transaction window for one server contact. Forms are kept in a static list keyed by
 * contact ID, and closing only hides a form, so Get always returns the same instance. Outgoing
 * requests store a state object and put a progress overlay over the form. The Set* callbacks later
 * close that overlay, record results in the contact's history, and update the tab contents or show
 * a message or receipt. Selecting the Info, Purchase or Payment tabs, and loading the form,
 * triggers server requests that are throttled by CanRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector;

namespace welsalor
{
    public class TrxForm : Form
    {
        private uc_LoadingCircle m_progress;
        /// <summary>
        /// Holds the object of the request in flight; SubmitTrx stores its TrxData here, and
        /// SetTrxSent reads and clears it.
        /// </summary>
        private object m_progressState;
        private uc_CheckBill m_checkBill;
        /// <summary>
        /// These hold Environment.TickCount values for the last product and info requests; 0 means
        /// no request has been made yet.
        /// </summary>
        private int m_lastGetProduk;
        private int m_lastCekInfo;

        public readonly Contact ContactServer;

        /// <summary>
        /// Every form created by Get is added here and never removed, which matches OnClosing
        /// hiding rather than closing.
        /// </summary>
        private static readonly List<TrxForm> m_listTrxForm = new List<TrxForm>();
        private readonly ItemSettingCollection m_settingCollection;
        private readonly CustomTabPage TabInfo;
        private readonly CustomTabPage TabPrepaid;
        private readonly CustomTabPage TabPostpaid;
        private readonly CustomTabPage TabTicket;
        private readonly CustomTabPage TabDataTrx;
        private readonly CustomTabPage TabSetting;
        private System.ComponentModel.IContainer components;
        private CustomTabControl tabTrx;

        /// <summary>
        /// Example: lastRequest 1000, now 15000 and duration 20000 give a difference of 14000, so
        /// the call returns false and lastRequest is left alone. Unchecked int subtraction keeps
        /// the difference right even when TickCount wraps.
        /// </summary>
        private static bool CanRequest(int duration, ref int lastRequest)
        {
            int now = Environment.TickCount;
            if (lastRequest != 0 && (now - lastRequest) < duration)
                return false;
            lastRequest = now;
            return true;
        }

        /// <summary>
        /// The state is replaced on every call. The overlay is created once and reused, and Start
        /// runs only when the overlay is newly added, so a call while it is already showing does
        /// not restart its timeout.
        /// </summary>
        internal void ShowProgress(object state, int timeOut, string timeOutInfo)
        {
            m_progressState = state;
            if (m_progress == null)
            {
                m_progress = new uc_LoadingCircle
                {
                    Dock = DockStyle.Fill
                };
            }
            if (!Controls.Contains(m_progress))
            {
                Controls.Add(m_progress);
                m_progress.BringToFront();
                m_progress.Start(timeOut, timeOutInfo);
            }
        }

        /// <summary>
        /// Does nothing if no overlay was ever created.
        /// </summary>
        private void CloseProgress()
        {
            if (m_progress != null)
            {
                m_progress.Stop();
                Controls.Remove(m_progress);
            }
        }

        internal void SetServerInfo(Contact contactSrv)
        {
            ((uc_AgenInfo)TabInfo.Content).SetServerInfo(contactSrv);
        }

        /// <summary>
        /// The overlay is closed only when the agent record carries an additional message;
        /// otherwise the agent info is refreshed and any overlay stays up.
        /// </summary>
        internal void SetAgenInfo(Agen a)
        {
            if (a == null)
                return;

            if (!string.IsNullOrEmpty(a.AdditionalMessage))
                CloseProgress();

            ((uc_AgenInfo)TabInfo.Content).SetAgenInfo(ContactServer, a);
        }

        /// <summary>
        /// Acts only when the pending state is a TrxData from SubmitTrx, and clears it so a
        /// repeated call does nothing. The transaction is added to history only if its ID is not
        /// already recorded there.
        /// </summary>
        internal void SetTrxSent()
        {
            if (m_progressState is TrxData td)
            {
                m_progressState = null;

                TrxHistoryDB dataTrx = ContactServer.GetHistory();
                if (dataTrx.FindTrxIndexById(td.TrxId) < 0)
                {
                    dataTrx.Add(td);
                    ((uc_History)TabDataTrx.Content).AddOrUpdate(td);
                }
            }
        }

        internal void SetProduct(Product[] arrayProduk)
        {
            if (arrayProduk == null)
                return;

            // Populate must run first, because the two tabs are then fed from TypeProduct.Prepaid
            // and TypeProduct.Postpaid.
            TypeProduct.Populate(arrayProduk);
            ((uc_TrxPrepaid)TabPrepaid.Content).SetProduct(TypeProduct.Prepaid);
            ((uc_TrxPostpaid)TabPostpaid.Content).SetProduct(TypeProduct.Postpaid);
        }

        /// <summary>
        /// A null result means failure. A TrxId of 0 is a reply not tied to a tracked transaction:
        /// it becomes a new history entry with a fresh ID, or is dropped silently if it has no
        /// description, leaving any overlay open. A nonzero ID closes the overlay and updates the
        /// matching history entry; an unknown ID is ignored. The entry then shows in the history
        /// tab, followed by its receipt in an HtmlForm when one exists, or else the description.
        /// </summary>
        internal void SetTrx(TrxResult result)
        {
            if (result == null)
            {
                CloseProgress();
                MessageBox.Show("Gagal mohon coba lagi kemudian");
                return;
            }
            if (result.TrxId != 0)
                CloseProgress();

            TrxHistoryDB dataTrx = ContactServer.GetHistory();
            TrxData td;
            if (result.TrxId == 0)
            {
                if (string.IsNullOrEmpty(result.Description))
                    return;

                td = new TrxData(DateTime.Now);
                td.TrxId = Util.UniqueId;
                td.Description = result.Description;
                dataTrx.Add(td);
            }
            else
            {
                if ((td = dataTrx.FindTrxById(result.TrxId)) == null)
                    return;

                dataTrx.Update(result);
            }
            ((uc_History)TabDataTrx.Content).AddOrUpdate(td);

            if (td.IsStrukAvailable)
            {
                HtmlForm.Create(td.GetStruk());
            }
            else
            {
                MessageBox.Show(result.Description);
            }
        }

        /// <summary>
        /// The overlay is closed whether or not the result is null. A nonzero BookStatus shows Data
        /// as a message; zero passes the booking on to the ticket tab.
        /// </summary>
        internal void SetBook(BookResult result)
        {
            if (result == null)
            {
                CloseProgress();
                MessageBox.Show("Gagal mohon coba lagi kemudian");
                return;
            }
            else
                CloseProgress();

            if (result.BookStatus != 0)
            {
                MessageBox.Show(result.Data);
            }
            else
            {
                ((uc_Ticket)TabTicket.Content).SetBook(result);
            }
        }

        internal void TerminateSessionBRIMENIX()
        {
            ((uc_Ticket)TabTicket.Content).TerminateSessionBRIMENIX();
        }

        internal void ShowTransferDeposit(string target)
        {
            m_settingCollection.ShowTransferDeposit(target);
            tabTrx.SelectTab(TabSetting);
        }

        /// <summary>
        /// An admin reply is stored as a history entry of its own, with a fresh ID, before it is
        /// shown.
        /// </summary>
        internal void SetAdminInfo(string result)
        {
            CloseProgress();
            if (result == null)
            {
                MessageBox.Show("Gagal mohon coba lagi kemudian");
                return;
            }
            TrxData td = new TrxData(DateTime.Now);
            td.TrxId = Util.UniqueId;
            td.Description = result;
            ContactServer.GetHistory().Add(td);
            ((uc_History)TabDataTrx.Content).AddOrUpdate(td);

            MessageBox.Show(result);

        }

        /// <summary>
        /// A non-null result whose TrxId differs from the inquiry now on the payment tab is treated
        /// as stale and ignored without closing the overlay. A null result still closes it and
        /// reports failure.
        /// </summary>
        internal void SetCheckBill(TrxResult result)
        {
            if (result != null && result.TrxId != ((uc_TrxPostpaid)TabPostpaid.Content).InqData.TrxId)
                return;

            CloseProgress();
            if (result == null)
            {
                MessageBox.Show("Gagal mohon coba lagi kemudian");
            }
            else
            {
                string content = result.HtmlStruk;
                // The HTML receipt is preferred, then the plain description. If both are empty,
                // nothing is shown, though the overlay is already closed.
                if (string.IsNullOrEmpty(content))
                {
                    content = result.Description;
                    if (string.IsNullOrEmpty(content))
                        return;
                }

                // A status of 2 is shown only as a message box. Any other status opens the bill
                // view.
                if (result.TrxStatus == 2)
                {
                    MessageBox.Show(content);
                }
                else
                {
                    // The bill view is created once and added to the payment tab once. Later calls
                    // bring it to the front and reload it with the current inquiry.
                    uc_CheckBill ch = m_checkBill;
                    if (ch == null)
                        m_checkBill = ch = new uc_CheckBill();

                    ch.Dock = DockStyle.Fill;
                    if (!TabPostpaid.Content.Controls.Contains(ch))
                    {
                        TabPostpaid.Content.Controls.Add(ch);
                    }
                    ch.BringToFront();
                    ch.SetContent(((uc_TrxPostpaid)TabPostpaid.Content).InqData, content);
                }
            }
        }

        /// <summary>
        /// Codes 0, 1 and 3 have their own messages; 2 and any other value fall to the generic
        /// failure text.
        /// </summary>
        internal void SetChangePin(int result)
        {
            CloseProgress();
            switch (result)
            {
                case 0:
                    MessageBox.Show("Ganti Pin berhasil"); break;
                case 1:
                    MessageBox.Show("Gagal Pin baru tidak aman atau mudah ditebak"); break;
                case 3:
                    MessageBox.Show("Gagal Pin lama salah"); break;
                default:
                    MessageBox.Show("Gagal mohon coba lagi kemudian"); break;
            }
        }

        /// <summary>
        /// Throttled to one request every 20000 ms of TickCount; GetProduct below allows one every
        /// 60000 ms.
        /// </summary>
        internal void GetAgenInfo()
        {
            if (CanRequest(20000, ref m_lastCekInfo))
                ContactServer.AgenInfo();
        }

        private void GetProduct()
        {
            if (CanRequest(60000, ref m_lastGetProduk))
                ContactServer.GetProduct();
        }

        /// <summary>
        /// Asks for the PIN in a modal dialog that is disposed afterwards, and returns false if the
        /// dialog is not confirmed with OK. A nonzero trxId is reused, for example on a retry,
        /// instead of a new unique ID. The product code gets the period appended after a dot, so
        /// code "X" with period "Y" is sent as "X.Y".
        /// </summary>
        internal bool SubmitTrx(Product product, string period, string destination, string hpCustomer, long trxId = 0)
        {
            using (TrxPinForm p = new TrxPinForm())
            {
                if (p.ShowDialog(this) == DialogResult.OK)
                {
                    TrxData td = new TrxData(DateTime.Now);
                    td.TrxId = (trxId == 0) ? Util.UniqueId : trxId;
                    td.Destination = destination;
                    td.Price = product.Price.ToString();
                    td.TrxStatus = 1;
                    ShowProgress(td, 18000, "Transaksi sedang dalam proses, silahkan tunggu atau Cek Status melalui Data Trx");
                    ContactServer.Trx(td, string.IsNullOrEmpty(period) ? product.Code : product.Code + "." + period, p.Password, hpCustomer);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up a form by contact ID. With show set, a hidden form is restored, a minimised one
        /// is set back to normal, and the form is activated. The server info is refreshed on every
        /// lookup. When no form matches and createNew is false, it returns null; otherwise a new
        /// form is listed, shown with MainForm.Instance as its owner, and given the server info.
        /// </summary>
        internal static TrxForm Get(Contact contactSrv, bool createNew, bool show)
        {
            for (int i = 0; i < m_listTrxForm.Count; i++)
            {
                TrxForm existing = m_listTrxForm[i];
                if (existing.ContactServer.ID == contactSrv.ID)
                {
                    if (show)
                    {
                        if (!existing.Visible)
                        {
                            Win32Native.RestoreWindow(existing);
                        }
                        else if (existing.WindowState == FormWindowState.Minimized)
                        {
                            existing.WindowState = FormWindowState.Normal;
                        }
                        existing.Activate();
                    }
                    existing.SetServerInfo(contactSrv);
                    return existing;
                }
            }
            if (!createNew)
                return null;

            TrxForm form = new TrxForm(contactSrv);
            m_listTrxForm.Add(form);
            form.Show(MainForm.Instance);
            form.SetServerInfo(contactSrv);
            return form;
        }

        internal static TrxForm Get(Contact contactSrv)
        {
            return Get(contactSrv, true, false);
        }

        internal static TrxForm Show(Contact contactSrv)
        {
            return Get(contactSrv, true, true);
        }

        private TrxForm(Contact contactSrv)
        {
            InitializeComponent();
            Icon = ImageUtil.TrxIcon;
            ContactServer = contactSrv;

            TabInfo = new CustomTabPage(new uc_AgenInfo(), welsalor.Properties.Resources.trx_info, "Info");
            TabPrepaid = new CustomTabPage(new uc_TrxPrepaid(), welsalor.Properties.Resources.trx_purchase, "Pembelian");
            TabPostpaid = new CustomTabPage(new uc_TrxPostpaid(), welsalor.Properties.Resources.trx_payment, "Pembayaran");
            TabDataTrx = new CustomTabPage(new uc_History(), welsalor.Properties.Resources.trx_data, "Data Trx");
            ((uc_History)TabDataTrx.Content).ContactServer = ContactServer;
            TabTicket = new CustomTabPage(new uc_Ticket(), welsalor.Properties.Resources.trx_order, "Tiket");


            Panel panel = new Panel();

            // The host is added to the panel before the tile collection and both fill the panel,
            // so the host sits in front. While it is hidden the tiles show; once it is made
            // visible it covers them.
            SettingHost host = new SettingHost
            {
                Dock = DockStyle.Fill,
                Visible = false
            };
            panel.Controls.Add(host);

            m_settingCollection = new ItemSettingCollection(host)
            {
                Dock = DockStyle.Fill
            };
            panel.Controls.Add(m_settingCollection);
            TabSetting = new CustomTabPage(panel, welsalor.Properties.Resources.trx_setting, "Administrasi");

            tabTrx.Controls.AddRange(new Control[] {
                TabInfo, TabPrepaid, TabPostpaid, TabTicket, TabDataTrx, TabSetting
            });
            // The headers are refreshed after all six pages are added, and the selection callback
            // is attached last.
            tabTrx.RefreshHeader();

            tabTrx.OnSelected = tabTrx_Selected;
        }

        /// <summary>
        /// Both requests go through CanRequest, so reopening or reloading within the throttle
        /// window sends nothing.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GetAgenInfo();
            GetProduct();
        }

        /// <summary>
        /// Cancelling the close and hiding the form keeps the instance alive in m_listTrxForm for
        /// Get to restore.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            base.OnClosing(e);
            Hide();
        }

        void tabTrx_Selected(CustomTabPage tab)
        {
            if (tab == TabInfo)
            {
                GetAgenInfo();
            }
            else if (tab == TabPrepaid || tab == TabPostpaid)
            {
                GetProduct();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabTrx = new welsalor.CustomTabControl();
            this.SuspendLayout();
            // 
            // tabTrx
            // 
            this.tabTrx.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabTrx.HeaderFont = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabTrx.HeaderHeight = 76;
            this.tabTrx.Location = new System.Drawing.Point(0, 0);
            this.tabTrx.Name = "tabTrx";
            this.tabTrx.Size = new System.Drawing.Size(756, 547);
            this.tabTrx.TabIndex = 0;
            // 
            // TrxForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(756, 547);
            this.Controls.Add(this.tabTrx);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimumSize = new System.Drawing.Size(772, 586);
            this.Name = "TrxForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Transaksi";
            this.ResumeLayout(false);

        }
    }
}
