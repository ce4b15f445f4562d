/*
 * Runs a two-step activation dialog: the number entered is sent to DataStorage to request a code,
 * then number and code are submitted together. Each DataStorage call reports through a callback
 * whether the server was reached. The submission's outcome arrives separately, through the
 * OnActivation hook this form installs when built and clears when closed. Every callback is posted
 * to the UI thread captured at construction, and both buttons stay disabled while a request is
 * pending.
 */
using System;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// First start: the owner's number asks the server for a code (sent by SMS), and the code
    /// submitted activates the program. Closes with DialogResult.OK once activated.
    /// </summary>
    public class ActivationForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblNumber;
        internal TextBox tbNumber;
        internal Button btnRequestCode;
        private Label lblCode;
        internal TextBox tbCode;
        internal Button btnSubmit;
        readonly System.Threading.SynchronizationContext m_uiContext;

        public ActivationForm()
        {
            InitializeComponent();
            Icon = ImageUtil.DefaultIcon;
            // This is captured on the thread that creates the form, so RunOnForm can post back to
            // it; it must be set before any request is sent.
            m_uiContext = System.Threading.SynchronizationContext.Current;
            // The hook stays installed for the form's life, and whether a submitted code was
            // accepted reaches the form only through it.
            DataStorage.OnActivation = OnActivation;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The hook is cleared so that later activation results no longer reach a closed form.
            DataStorage.OnActivation = null;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// DataStorage answers from its own threads; the answer is handled on the form's thread,
        /// unless the form is gone by then.
        /// </summary>
        void RunOnForm(Action action)
        {
            m_uiContext.Post(delegate
            {
                if (!IsDisposed)
                    action();
            }, null);
        }

        void SetBusy(bool busy)
        {
            // Both buttons share one state, so the form has only one request pending at a time.
            btnRequestCode.Enabled = btnSubmit.Enabled = !busy;
            UseWaitCursor = busy;
        }

        /// <summary>
        /// The number, or null after telling the user it is missing.
        /// </summary>
        string GetNumber()
        {
            var number = tbNumber.Text.Trim();
            if (number.Length == 0)
            {
                Popup.Error("Nomor HP harus diisi");
                return null;
            }
            return number;
        }

        void OnServerReached(bool reachable, string info)
        {
            // Reaching the server ends the busy state. Info is shown only when the server
            // answered, so a submission, which passes null, shows nothing here and waits for
            // OnActivation.
            RunOnForm(delegate
            {
                SetBusy(false);
                if (!reachable)
                    Popup.Error("Server tidak dapat dihubungi, coba lagi nanti");
                else if (info != null)
                    Popup.Info(info);
            });
        }

        void OnActivation(bool success)
        {
            RunOnForm(delegate
            {
                if (success)
                {
                    // Setting DialogResult closes a form shown with ShowDialog, which also runs
                    // OnFormClosed and clears the hook.
                    DialogResult = DialogResult.OK;
                    return;
                }
                SetBusy(false);
                Popup.Error("Kode aktivasi salah");
            });
        }

        private void btnRequestCode_Click(object sender, EventArgs e)
        {
            var number = GetNumber();
            if (number == null)
                return;

            SetBusy(true);
            // The message captures this number, so it names the number the code was requested for
            // even if the box is edited meanwhile.
            DataStorage.ActivationRequestCode(number, reachable => OnServerReached(reachable, "Kode aktivasi dikirim lewat SMS ke " + number));
        }

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            var number = GetNumber();
            if (number == null)
                return;

            var code = tbCode.Text.Trim();
            if (code.Length == 0)
            {
                Popup.Error("Kode aktivasi harus diisi");
                return;
            }

            // The outcome comes through OnActivation; here only whether the server answered.
            SetBusy(true);
            DataStorage.ActivationSubmitCode(number, code, reachable => OnServerReached(reachable, null));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblNumber = new System.Windows.Forms.Label();
            this.tbNumber = new System.Windows.Forms.TextBox();
            this.btnRequestCode = new System.Windows.Forms.Button();
            this.lblCode = new System.Windows.Forms.Label();
            this.tbCode = new System.Windows.Forms.TextBox();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblNumber
            // 
            this.lblNumber.AutoSize = true;
            this.lblNumber.Location = new System.Drawing.Point(12, 15);
            this.lblNumber.Name = "lblNumber";
            this.lblNumber.Text = "Nomor HP";
            // 
            // tbNumber
            // 
            this.tbNumber.Location = new System.Drawing.Point(110, 12);
            this.tbNumber.MaxLength = 20;
            this.tbNumber.Name = "tbNumber";
            this.tbNumber.Size = new System.Drawing.Size(160, 20);
            this.tbNumber.TabIndex = 0;
            // 
            // btnRequestCode
            // 
            this.btnRequestCode.Location = new System.Drawing.Point(280, 10);
            this.btnRequestCode.Name = "btnRequestCode";
            this.btnRequestCode.Size = new System.Drawing.Size(100, 24);
            this.btnRequestCode.TabIndex = 1;
            this.btnRequestCode.Text = "Minta Kode";
            this.btnRequestCode.Click += new System.EventHandler(this.btnRequestCode_Click);
            // 
            // lblCode
            // 
            this.lblCode.AutoSize = true;
            this.lblCode.Location = new System.Drawing.Point(12, 49);
            this.lblCode.Name = "lblCode";
            this.lblCode.Text = "Kode Aktivasi";
            // 
            // tbCode
            // 
            this.tbCode.Location = new System.Drawing.Point(110, 46);
            this.tbCode.MaxLength = 10;
            this.tbCode.Name = "tbCode";
            this.tbCode.Size = new System.Drawing.Size(160, 20);
            this.tbCode.TabIndex = 2;
            // 
            // btnSubmit
            // 
            this.btnSubmit.Location = new System.Drawing.Point(280, 44);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(100, 24);
            this.btnSubmit.TabIndex = 3;
            this.btnSubmit.Text = "Aktivasi";
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            // 
            // ActivationForm
            // 
            this.ClientSize = new System.Drawing.Size(394, 82);
            this.Controls.Add(this.lblNumber);
            this.Controls.Add(this.tbNumber);
            this.Controls.Add(this.btnRequestCode);
            this.Controls.Add(this.lblCode);
            this.Controls.Add(this.tbCode);
            this.Controls.Add(this.btnSubmit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ActivationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Aktivasi";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
