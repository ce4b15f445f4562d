/*
 * Wraps a WebBrowser and keeps the text it was given. The getter and Save use that stored text
 * rather than reading it back from the browser. Print and the print preview go through RunPrint,
 * which turns a missing printing feature into an error popup.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// Shows an HTML receipt in a WebBrowser and keeps its text, so Save writes it even where the
    /// browser renders nothing (Mono).
    /// </summary>
    public class uc_Html : UserControl
    {
        private System.ComponentModel.IContainer components;
        private WebBrowser browser;
        /// <summary>
        /// The last text passed to DocumentText; null until it is first set.
        /// </summary>
        private string m_content;

        public uc_Html()
        {
            InitializeComponent();
        }

        public string DocumentText
        {
            get { return m_content; }
            set
            {
                m_content = value;
                // The text is stored before it is handed to the browser.
                browser.DocumentText = value;
            }
        }

        public void Save()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "HTML (*.html)|*.html";
                dialog.FileName = "struk.html";
                // On Cancel, nothing is written.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    File.WriteAllText(dialog.FileName, Util.GuardValue(m_content));
            }
        }

        public void Print()
        {
            // The browser method is passed as an Action so that RunPrint can wrap the call.
            RunPrint(browser.Print);
        }

        public void ShowPrintPreviewDialog()
        {
            RunPrint(browser.ShowPrintPreviewDialog);
        }

        /// <summary>
        /// Mono's WebBrowser throws NotImplementedException for printing.
        /// </summary>
        private static void RunPrint(Action print)
        {
            // Only NotImplementedException is caught; any other exception reaches the caller.
            try
            {
                print();
            }
            catch (NotImplementedException)
            {
                Popup.Error("Cetak tidak tersedia di sistem ini, simpan struk lalu cetak dari browser");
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
            this.browser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // browser
            // 
            this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browser.Name = "browser";
            this.browser.TabIndex = 0;
            // 
            // uc_Html
            // 
            this.Controls.Add(this.browser);
            this.Name = "uc_Html";
            this.Size = new System.Drawing.Size(400, 400);
            this.ResumeLayout(false);
        }
    }
}
