/*
 * Lists the transactions from the contact's TrxHistoryDB, newest first. Each ListViewItem keeps
 * its TrxData in Tag. The selected row decides which of the two action buttons is enabled. Both
 * searches replace the whole list through ShowList, while AddOrUpdate changes one row in place.
 * ContactServer must be set before any search or status check, because m_contactServer is used
 * without a null check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector;

namespace welsalor
{
    /// <summary>
    /// The POS contact's transactions, newest first; a pending one can be checked and a
    /// successful one shows its receipt.
    /// </summary>
    public class uc_History : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Panel pnlSearch;
        private TextBox txtSearch;
        private Button btnSearch;
        private DateTimePicker dtSearch;
        private Button btnSearchDate;
        private Panel pnlAction;
        private Button btnCheckStatus;
        private Button btnStruk;
        private ListView lvHistory;
        private ColumnHeader colDate;
        private ColumnHeader colDestination;
        private ColumnHeader colDescription;
        private ColumnHeader colPrice;
        private ColumnHeader colStatus;
        /// <summary>
        /// Set only through ContactServer; the search and status-check handlers read it.
        /// </summary>
        private Contact m_contactServer;

        public uc_History()
        {
            InitializeComponent();
            // Nothing is selected yet, so both buttons start disabled.
            UpdateButtons();
        }

        /// <summary>
        /// Setting it lists that contact's whole history.
        /// </summary>
        public Contact ContactServer
        {
            get { return m_contactServer; }
            set
            {
                m_contactServer = value;
                // A null value throws here, because GetHistory is called on it.
                ShowList(value.GetHistory().GetList());
            }
        }

        /// <summary>
        /// Replaces the row with the same trx id, or puts a new one on top.
        /// </summary>
        public void AddOrUpdate(TrxData trx)
        {
            // A linear scan by TrxId; every Tag is a TrxData because CreateItem builds every row.
            for (int i = 0; i < lvHistory.Items.Count; i++)
            {
                if (((TrxData)lvHistory.Items[i].Tag).TrxId == trx.TrxId)
                {
                    // A replaced item comes in unselected, so the old selection is copied over.
                    bool selected = lvHistory.Items[i].Selected;
                    lvHistory.Items[i] = CreateItem(trx);
                    lvHistory.Items[i].Selected = selected;
                    // The new TrxData may change EnableCheckStatus or IsStrukAvailable.
                    UpdateButtons();
                    return;
                }
            }
            // A new row goes on top without a re-sort, so the list stays newest first only if the
            // new trx is the newest; the selection is unchanged, so the buttons need no update.
            lvHistory.Items.Insert(0, CreateItem(trx));
        }

        private static ListViewItem CreateItem(TrxData trx)
        {
            // The sub-item order matches the columns Tanggal, Tujuan, Keterangan, Harga, Status.
            return new ListViewItem(new string[] {
                trx.GetDate(), trx.Destination, trx.Description, trx.Price, trx.GetStatus()
            }) { Tag = trx };
        }

        private void ShowList(List<TrxData> list)
        {
            // Sorts the given list itself, descending by Date; rows dated 3 Mar and 1 Mar show 3
            // Mar first.
            list.Sort((a, b) => b.Date.CompareTo(a.Date));
            // BeginUpdate and EndUpdate hold repainting until every row is added.
            lvHistory.BeginUpdate();
            lvHistory.Items.Clear();
            foreach (TrxData trx in list)
                lvHistory.Items.Add(CreateItem(trx));
            lvHistory.EndUpdate();
            // Clear drops the selection, so both buttons become disabled.
            UpdateButtons();
        }

        private TrxData SelectedTrx
        {
            // MultiSelect is false, so at most one item is selected.
            get { return lvHistory.SelectedItems.Count > 0 ? (TrxData)lvHistory.SelectedItems[0].Tag : null; }
        }

        private void UpdateButtons()
        {
            TrxData trx = SelectedTrx;
            btnCheckStatus.Enabled = trx != null && trx.EnableCheckStatus;
            btnStruk.Enabled = trx != null && trx.IsStrukAvailable;
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Blank text finds nothing to filter by and lists everything again.
            TrxHistoryDB db = m_contactServer.GetHistory();
            ShowList(db.FindTrxByAny(txtSearch.Text) ?? db.GetList());
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box works like pressing Cari.
            if (e.KeyCode == Keys.Return)
                btnSearch_Click(sender, e);
        }

        private void btnSearchDate_Click(object sender, EventArgs e)
        {
            ShowList(m_contactServer.GetHistory().FindTrxByDate(dtSearch.Value));
        }

        private void btnCheckStatus_Click(object sender, EventArgs e)
        {
            TrxData trx = SelectedTrx;
            // The condition is checked again because lvHistory_DoubleClick calls this handler
            // directly.
            if (trx != null && trx.EnableCheckStatus && FindForm() is TrxForm form)
            {
                // A missing reply comes back as SetTrx(null), which reports it.
                form.ShowProgress(null, 9000, null);
                m_contactServer.CheckStatus(trx);
            }
        }

        private void btnStruk_Click(object sender, EventArgs e)
        {
            TrxData trx = SelectedTrx;
            if (trx != null && trx.IsStrukAvailable)
                HtmlForm.Create(trx.GetStruk());
        }

        private void lvHistory_DoubleClick(object sender, EventArgs e)
        {
            TrxData trx = SelectedTrx;
            if (trx == null)
                return;
            // When both actions apply, the receipt is shown rather than a status check.
            if (trx.IsStrukAvailable)
                btnStruk_Click(sender, e);
            else if (trx.EnableCheckStatus)
                btnCheckStatus_Click(sender, e);
        }

        private void lvHistory_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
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
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.dtSearch = new System.Windows.Forms.DateTimePicker();
            this.btnSearchDate = new System.Windows.Forms.Button();
            this.pnlAction = new System.Windows.Forms.Panel();
            this.btnCheckStatus = new System.Windows.Forms.Button();
            this.btnStruk = new System.Windows.Forms.Button();
            this.lvHistory = new System.Windows.Forms.ListView();
            this.colDate = new System.Windows.Forms.ColumnHeader();
            this.colDestination = new System.Windows.Forms.ColumnHeader();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.colPrice = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.pnlSearch.SuspendLayout();
            this.pnlAction.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSearch
            // 
            this.pnlSearch.Controls.Add(this.txtSearch);
            this.pnlSearch.Controls.Add(this.btnSearch);
            this.pnlSearch.Controls.Add(this.dtSearch);
            this.pnlSearch.Controls.Add(this.btnSearchDate);
            this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Size = new System.Drawing.Size(740, 40);
            this.pnlSearch.TabIndex = 0;
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(8, 8);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(220, 26);
            this.txtSearch.TabIndex = 0;
            this.txtSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyDown);
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(234, 6);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(80, 30);
            this.btnSearch.TabIndex = 1;
            this.btnSearch.Text = "Cari";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // dtSearch
            // 
            this.dtSearch.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtSearch.Location = new System.Drawing.Point(340, 8);
            this.dtSearch.Name = "dtSearch";
            this.dtSearch.Size = new System.Drawing.Size(140, 26);
            this.dtSearch.TabIndex = 2;
            // 
            // btnSearchDate
            // 
            this.btnSearchDate.Location = new System.Drawing.Point(486, 6);
            this.btnSearchDate.Name = "btnSearchDate";
            this.btnSearchDate.Size = new System.Drawing.Size(120, 30);
            this.btnSearchDate.TabIndex = 3;
            this.btnSearchDate.Text = "Cari Tanggal";
            this.btnSearchDate.Click += new System.EventHandler(this.btnSearchDate_Click);
            // 
            // pnlAction
            // 
            this.pnlAction.Controls.Add(this.btnCheckStatus);
            this.pnlAction.Controls.Add(this.btnStruk);
            this.pnlAction.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlAction.Name = "pnlAction";
            this.pnlAction.Size = new System.Drawing.Size(740, 42);
            this.pnlAction.TabIndex = 2;
            // 
            // btnCheckStatus
            // 
            this.btnCheckStatus.Location = new System.Drawing.Point(8, 6);
            this.btnCheckStatus.Name = "btnCheckStatus";
            this.btnCheckStatus.Size = new System.Drawing.Size(120, 30);
            this.btnCheckStatus.TabIndex = 0;
            this.btnCheckStatus.Text = "Cek Status";
            this.btnCheckStatus.Click += new System.EventHandler(this.btnCheckStatus_Click);
            // 
            // btnStruk
            // 
            this.btnStruk.Location = new System.Drawing.Point(134, 6);
            this.btnStruk.Name = "btnStruk";
            this.btnStruk.Size = new System.Drawing.Size(120, 30);
            this.btnStruk.TabIndex = 1;
            this.btnStruk.Text = "Lihat Struk";
            this.btnStruk.Click += new System.EventHandler(this.btnStruk_Click);
            // 
            // lvHistory
            // 
            this.lvHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDate,
            this.colDestination,
            this.colDescription,
            this.colPrice,
            this.colStatus});
            this.lvHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvHistory.FullRowSelect = true;
            this.lvHistory.HideSelection = false;
            this.lvHistory.MultiSelect = false;
            this.lvHistory.Name = "lvHistory";
            this.lvHistory.TabIndex = 1;
            this.lvHistory.UseCompatibleStateImageBehavior = false;
            this.lvHistory.View = System.Windows.Forms.View.Details;
            this.lvHistory.SelectedIndexChanged += new System.EventHandler(this.lvHistory_SelectedIndexChanged);
            this.lvHistory.DoubleClick += new System.EventHandler(this.lvHistory_DoubleClick);
            // 
            // colDate
            // 
            this.colDate.Text = "Tanggal";
            this.colDate.Width = 165;
            // 
            // colDestination
            // 
            this.colDestination.Text = "Tujuan";
            this.colDestination.Width = 120;
            // 
            // colDescription
            // 
            this.colDescription.Text = "Keterangan";
            this.colDescription.Width = 280;
            // 
            // colPrice
            // 
            this.colPrice.Text = "Harga";
            this.colPrice.Width = 80;
            // 
            // colStatus
            // 
            this.colStatus.Text = "Status";
            this.colStatus.Width = 90;
            // 
            // uc_History
            // 
            this.Controls.Add(this.lvHistory);
            this.Controls.Add(this.pnlAction);
            this.Controls.Add(this.pnlSearch);
            this.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "uc_History";
            this.Size = new System.Drawing.Size(740, 460);
            this.pnlSearch.ResumeLayout(false);
            this.pnlSearch.PerformLayout();
            this.pnlAction.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
