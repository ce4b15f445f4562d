using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// Window helpers done with what WinForms itself offers, so they also work where user32 is
    /// missing (Mono).
    /// </summary>
    static class Win32Native
    {
        /// <summary>
        /// WinForms has no way to hold a window's painting, and layout must go on in between
        /// (callers read the scroll range after adding rows): what is pending is painted now, so
        /// the changes up to ResumeDrawing are drawn at once there.
        /// </summary>
        public static void SuspendDrawing(Control control)
        {
            control.Update();
        }

        public static void ResumeDrawing(Control control)
        {
            control.Invalidate(true);
        }

        /// <summary>
        /// Lines as shown, wrapped lines included; 1 for an empty box. Counted from the first
        /// line's number, which is 0 on Windows and 1 under Mono.
        /// </summary>
        public static int LineCount(TextBox textBox)
        {
            return textBox.GetLineFromCharIndex(textBox.TextLength) - textBox.GetLineFromCharIndex(0) + 1;
        }

        /// <summary>
        /// True when the form is the application's active window.
        /// </summary>
        public static bool IsTopMost(Form form)
        {
            return Form.ActiveForm == form;
        }

        private static readonly List<Form> m_flashing = new List<Form>();

        /// <summary>
        /// Blinks the title a few times, stopping as soon as the form is activated. A form blinks
        /// once at a time, so the title it gets back is its own.
        /// </summary>
        public static void Flash(Form form)
        {
            if (m_flashing.Contains(form))
                return;
            m_flashing.Add(form);
            string title = form.Text;
            int count = 0;
            var timer = new Timer { Interval = 500 };
            EventHandler stop = null;
            stop = delegate
            {
                timer.Dispose();
                form.Activated -= stop;
                form.Text = title;
                m_flashing.Remove(form);
            };
            timer.Tick += delegate
            {
                if (++count > 6 || form.IsDisposed)
                    stop(null, EventArgs.Empty);
                else
                    form.Text = count % 2 == 1 ? "* " + title : title;
            };
            form.Activated += stop;
            timer.Start();
        }

        /// <summary>
        /// Shows a hidden or minimized window again in its normal state.
        /// </summary>
        public static void RestoreWindow(Form form)
        {
            form.Show();
            if (form.WindowState == FormWindowState.Minimized)
                form.WindowState = FormWindowState.Normal;
        }
    }
}
