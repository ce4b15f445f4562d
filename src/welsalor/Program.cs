using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Must run before any window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            DataStorage.Initialize(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "welsalor"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "welsalor"));

            // With no owner stored, activation comes first; any result other than OK exits without
            // logging in.
            if (DataStorage.Owner == null)
            {
                using (var activation = new ActivationForm())
                {
                    if (activation.ShowDialog() != DialogResult.OK)
                        return;
                }
            }

            DataStorage.Login();

            // The form must exist first. Creating the first control installs the UI
            // SynchronizationContext; before that, Current is null.
            var mainForm = new MainForm();
            RegisterPosCallbacks(SynchronizationContext.Current);
            Application.Run(mainForm);
        }

        /// <summary>
        /// POS replies arrive on the network thread; each goes to the contact's POS window on the
        /// UI thread.
        /// </summary>
        static void RegisterPosCallbacks(SynchronizationContext ui)
        {
            // Post does not wait, so the network thread continues at once. TrxForm.Get runs on the
            // UI thread.
            Action<Contact, Action<TrxForm>> post = (contact, call) => ui.Post(delegate { call(TrxForm.Get(contact)); }, null);

            Contact.OnAgenInfo = (c, result) => post(c, f => f.SetAgenInfo(result));
            Contact.OnChangePin = (c, result) => post(c, f => f.SetChangePin(result));
            Contact.OnGetProduk = (c, result) => post(c, f => f.SetProduct(result));
            Contact.OnTrx = (c, result) => post(c, f => f.SetTrx(result));
            Contact.OnCheckBill = (c, result) => post(c, f => f.SetCheckBill(result));
            Contact.OnAdminInfo = (c, result) => post(c, f => f.SetAdminInfo(result));
            Contact.OnBook = (c, result) => post(c, f => f.SetBook(result));
            Contact.OnTrxSent = c => post(c, f => f.SetTrxSent());
        }
    }
}
