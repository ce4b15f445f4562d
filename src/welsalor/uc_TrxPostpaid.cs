using System;
using System.Windows.Forms;
using ChatAPI;
using ChatAPI.Connector;

namespace welsalor
{
    /// <summary>
    /// Payment tab: Process asks the bill first; TrxForm.SetCheckBill shows it in a uc_CheckBill,
    /// which pays it.
    /// </summary>
    public class uc_TrxPostpaid : uc_Trx
    {
        private bool m_needPeriod;
        private bool m_needHpCustomer;

        /// <summary>
        /// The latest inquiry sent; a bill reply counts only for its trx id.
        /// </summary>
        public InqData InqData;

        public uc_TrxPostpaid() : base(false)
        {
            lbPeriod.Text = "Jumlah Bulan";
            for (int i = 1; i <= 12; i++)
                cbPeriod.Items.Add(i.ToString());
            cbPeriod.SelectedIndex = 0;
            OnTypeProductChanged(null);
        }

        /// <summary>
        /// BPJS (category 105) is paid for a number of months; a type whose destination is not a
        /// phone number asks the customer's phone.
        /// </summary>
        protected override void OnTypeProductChanged(TypeProduct type)
        {
            m_needPeriod = type != null && type.Category == 105;
            m_needHpCustomer = type != null && type.DestinationText.IndexOf("HP", StringComparison.Ordinal) < 0;
            lbPeriod.Visible = cbPeriod.Visible = m_needPeriod;
            lbHpCustomer.Visible = tbHpCustomer.Visible = m_needHpCustomer;
            cbPeriod.SelectedIndex = 0;
        }

        protected override void Process(Product product, string destination)
        {
            if (!(FindForm() is TrxForm form))
                return;

            using (TrxPinForm p = new TrxPinForm())
            {
                if (p.ShowDialog(form) != DialogResult.OK)
                    return;

                InqData = new InqData(Util.UniqueId, product,
                    m_needPeriod ? (string)cbPeriod.SelectedItem : null,
                    destination,
                    m_needHpCustomer ? tbHpCustomer.Text.Trim() : null);
                // A missing reply comes back as SetCheckBill(null), which reports it.
                form.ShowProgress(InqData, 18000, null);
                form.ContactServer.CheckBill(InqData, p.Password);
            }
        }
    }
}
