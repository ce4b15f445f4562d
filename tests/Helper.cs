using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ChatAPI;
using welsalor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What the tests of the forms share.
    /// </summary>
    static class Helper
    {
        /// <summary>
        /// Runs the UI thread's messages, those the network thread posts among them, until the
        /// condition holds, and fails after ten seconds; with fewer tries it only pumps that long.
        /// </summary>
        internal static void Pump(Func<bool> condition, int tries = 200)
        {
            for (int i = 0; i < tries && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(tries < 200 || condition());
        }

        internal static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true)[0];

        internal static void Click(Control root, string name) => Find<Button>(root, name).PerformClick();

        internal static void Set(Control root, string name, string text) => Find<Control>(root, name).Text = text;

        internal static void Call(object target, string method, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(target is Type ? null : target, args);
        }

        /// <summary>
        /// Runs answer once on the next open form that which picks, as the form's dialog waits.
        /// </summary>
        internal static void AnswerForm(Func<Form, bool> which, Action<Form> answer)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(which);
                if (form == null)
                    return;
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }

        /// <summary>
        /// Picks the file in the next file dialog that opens.
        /// </summary>
        internal static void AnswerFileDialog(string file) =>
            AnswerForm(f => f.Modal && f.AcceptButton != null, dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                dialog.AcceptButton.PerformClick();
            });

        /// <summary>
        /// Opens the POS window's tab whose content is T, or the Administrasi item named item;
        /// returns the T.
        /// </summary>
        internal static T OpenTab<T>(TrxForm form, string item = null) where T : Control
        {
            var tabs = Find<CustomTabControl>(form, "tabTrx");
            CustomTabPage page = tabs.Controls.OfType<CustomTabPage>().First(p => item == null ? p.Content is T : p.Text == "Administrasi");
            tabs.SelectTab(page);
            if (item == null)
                return (T)page.Content;
            Call(page.Content.Controls.Find("ItemSettingBase", true).Cast<ItemSetting>().First(i => i.txtItem.Text == item), "OnClick", EventArgs.Empty);
            return Find<T>(tabs, typeof(T).Name);
        }

        /// <summary>
        /// Until disposed: types the next PIN into each PIN form, the last one again once they
        /// run out (null cancels the form), and closes the message boxes TrxForm shows.
        /// </summary>
        internal static IDisposable AnswerDialogs(params string[] pins)
        {
            int next = 0;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    if (f is TrxPinForm)
                    {
                        string pin = pins[Math.Min(next++, pins.Length - 1)];
                        Set(f, "txtPin", pin);
                        Click(f, pin == null ? "btnCancel" : "btnOK");
                    }
                    else if (f.GetType().Name == "MessageBoxForm")
                        f.Close();
                }
            };
            timer.Start();
            return timer;
        }
    }

    /// <summary>
    /// What Popup shows, collected until disposed.
    /// </summary>
    class Popups : List<string>, IDisposable
    {
        readonly Action<string, MessageBoxIcon> m_old = Popup.Show;

        public Popups()
        {
            Popup.Show = (text, icon) => Add(text);
        }

        public void Dispose()
        {
            Popup.Show = m_old;
        }
    }
}
