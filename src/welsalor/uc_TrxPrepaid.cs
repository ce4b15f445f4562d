using System;
using ChatAPI.Connector;

namespace welsalor
{
    /// <summary>
    /// Purchase tab: the product's price shows beside its name and the purchase goes straight to
    /// TrxForm.SubmitTrx.
    /// </summary>
    public class uc_TrxPrepaid : uc_Trx
    {
        private bool m_needPeriod;
        private bool m_needHpCustomer;

        public uc_TrxPrepaid() : base(true)
        {
            // A repeat of the same purchase to the same number needs its fill number.
            cbPeriod.Items.AddRange(new object[] { "1", "2", "3", "4", "5" });
            cbPeriod.SelectedIndex = 0;
            OnTypeProductChanged(null);
        }

        /// <summary>
        /// Pulsa (category 1) asks the fill number; a type whose destination is not a phone
        /// number asks the customer's phone.
        /// </summary>
        protected override void OnTypeProductChanged(TypeProduct type)
        {
            m_needPeriod = type != null && type.Category == 1;
            m_needHpCustomer = type != null && type.DestinationText.IndexOf("HP", StringComparison.Ordinal) < 0;
            lbPeriod.Visible = cbPeriod.Visible = m_needPeriod;
            lbHpCustomer.Visible = tbHpCustomer.Visible = m_needHpCustomer;
            cbPeriod.SelectedIndex = 0;
        }

        protected override void Process(Product product, string destination)
        {
            // The first fill carries no period; a repeat carries its number.
            string period = m_needPeriod && cbPeriod.SelectedIndex > 0 ? (string)cbPeriod.SelectedItem : null;
            string hpCustomer = m_needHpCustomer ? tbHpCustomer.Text.Trim() : null;
            if (FindForm() is TrxForm form)
                form.SubmitTrx(product, period, destination, hpCustomer);
        }
    }
}
