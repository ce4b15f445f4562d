/*
 * Shows a block of HTML in a top-most preview window whose header carries Print, Save and Print
 * Preview buttons. Each button hands its work to the hosted uc_Html control, and the header colour
 * follows the theme setting through NotifyThemeChanges. Create is the usual entry point: it builds
 * the form, shows it and then loads the content.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace welsalor
{
    public class HtmlForm : Form, ITheme
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnSave;
        private uc_Html htmlHost;
        private Button btnPrintPreview;

        public HtmlForm()
        {
            InitializeComponent();
            
            NotifyThemeChanges();
        }

        /// <summary>
        /// Re-reads the theme colour from the stored settings each time it is called; the
        /// constructor calls it once so a new form starts in the current theme.
        /// </summary>
        public void NotifyThemeChanges()
        {
            pnlHeader.BackColor = ChatAPI.DataStorage.Setting.Themes;
        }

        public void SetContent(string content)
        {
            // A case-insensitive search for "<html" decides whether the text is already a full
            // page. A fragment such as "<b>Lunas</b>" has no match (-1), so it is wrapped in a
            // body that uses Arial. Text that holds "<html" anywhere is passed through unchanged.
            if (content.IndexOf("<html", StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                content = "<html><body style='font-family:Arial'>" + content + "</body></html>";
            }
            htmlHost.DocumentText = content;
        }

        /// <summary>
        /// The form is shown before SetContent runs, so the window can appear briefly before its
        /// HTML is loaded. The caller keeps no reference to the form.
        /// </summary>
        public static void Create(string content)
        {
            HtmlForm form = new HtmlForm();
            form.Show();
            form.SetContent(content);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            htmlHost.Save();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            htmlHost.Print();
        }

        private void btnPrintPreview_Click(object sender, EventArgs e)
        {
            htmlHost.ShowPrintPreviewDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The header panel docks to the top and the HTML host fills the remaining client area
        /// below it.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.htmlHost = new welsalor.uc_Html();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnPrintPreview = new System.Windows.Forms.Button();
            this.pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.btnPrintPreview);
            this.pnlHeader.Controls.Add(this.btnPrint);
            this.pnlHeader.Controls.Add(this.btnSave);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlHeader.ForeColor = System.Drawing.Color.White;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Margin = new System.Windows.Forms.Padding(2);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(754, 37);
            this.pnlHeader.TabIndex = 3;
            // 
            // htmlHost
            // 
            this.htmlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlHost.Location = new System.Drawing.Point(0, 37);
            this.htmlHost.Margin = new System.Windows.Forms.Padding(2);
            this.htmlHost.MinimumSize = new System.Drawing.Size(15, 16);
            this.htmlHost.Name = "htmlHost";
            this.htmlHost.Size = new System.Drawing.Size(754, 508);
            this.htmlHost.TabIndex = 4;
            // 
            // btnPrint
            // 
            this.btnPrint.BackColor = System.Drawing.Color.SteelBlue;
            this.btnPrint.FlatAppearance.BorderSize = 0;
            this.btnPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPrint.Image = global::welsalor.Properties.Resources.ic_print;
            this.btnPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPrint.Location = new System.Drawing.Point(21, 2);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(104, 33);
            this.btnPrint.TabIndex = 7;
            this.btnPrint.Text = "   Cetak   ";
            this.btnPrint.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPrint.UseVisualStyleBackColor = false;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.Color.SteelBlue;
            this.btnSave.FlatAppearance.BorderSize = 0;
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Image = global::welsalor.Properties.Resources.ic_save;
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.Location = new System.Drawing.Point(131, 2);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(119, 33);
            this.btnSave.TabIndex = 6;
            this.btnSave.Text = "Simpan   ";
            this.btnSave.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnPrintPreview
            // 
            this.btnPrintPreview.BackColor = System.Drawing.Color.DarkBlue;
            this.btnPrintPreview.FlatAppearance.BorderSize = 0;
            this.btnPrintPreview.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPrintPreview.Image = global::welsalor.Properties.Resources.ic_print;
            this.btnPrintPreview.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPrintPreview.Location = new System.Drawing.Point(293, 2);
            this.btnPrintPreview.Name = "btnPrintPreview";
            this.btnPrintPreview.Size = new System.Drawing.Size(152, 33);
            this.btnPrintPreview.TabIndex = 8;
            this.btnPrintPreview.Text = "Print Preview ";
            this.btnPrintPreview.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPrintPreview.UseVisualStyleBackColor = false;
            this.btnPrintPreview.Click += new System.EventHandler(this.btnPrintPreview_Click);
            // 
            // HtmlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(754, 545);
            this.Controls.Add(this.htmlHost);
            this.Controls.Add(this.pnlHeader);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "HtmlForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Preview";
            this.TopMost = true;
            this.pnlHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
