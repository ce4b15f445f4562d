/*
 * A timer drives the spinning circle and checks a deadline. Start sets the deadline and starts the
 * timer; Stop only halts it. When the deadline passes, the overlay takes itself off its parent and
 * may show a message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// Covers its parent while a request runs; past its time-out it takes itself off the parent.
    /// It is never disposed here, so the owner can show it again.
    /// </summary>
    public class uc_LoadingCircle : UserControl
    {
        private System.ComponentModel.IContainer components;
        private LoadingCircle loadingCircle;
        private Timer timerLoop;
        /// <summary>
        /// An Environment.TickCount value in milliseconds.
        /// </summary>
        private int m_deadline;
        private string m_timeOutInfo;

        public uc_LoadingCircle()
        {
            InitializeComponent();
        }

        public void Start(int timeOut, string timeOutInfo)
        {
            // Start(9000, ...) at TickCount 1000 gives a deadline of 10000; calling Start again
            // resets the deadline.
            m_deadline = Environment.TickCount + timeOut;
            m_timeOutInfo = timeOutInfo;
            timerLoop.Start();
        }

        public void Stop()
        {
            timerLoop.Stop();
        }

        private void timerLoop_Tick(object sender, EventArgs e)
        {
            // Comparing by subtraction stays correct when TickCount wraps past int.MaxValue, which
            // a plain deadline comparison would not.
            if (Environment.TickCount - m_deadline >= 0)
            {
                // The timer stops first, so no further tick runs after removal.
                Stop();
                if (Parent != null)
                    Parent.Controls.Remove(this);
                // A null or empty message means the time-out passes silently.
                if (!string.IsNullOrEmpty(m_timeOutInfo))
                    Popup.Error(m_timeOutInfo);
                return;
            }
            // Each 30 ms tick raises LoopSpeed by 10 and repaints the circle.
            loadingCircle.LoopSpeed += 10;
            loadingCircle.Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps the circle centred; a width of 300 and a circle of 120 give x = 90.
            loadingCircle.Location = new Point((Width - loadingCircle.Width) / 2, (Height - loadingCircle.Height) / 2);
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
            this.components = new System.ComponentModel.Container();
            this.loadingCircle = new welsalor.LoadingCircle();
            this.timerLoop = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // loadingCircle
            // 
            this.loadingCircle.BackColor = System.Drawing.Color.Transparent;
            this.loadingCircle.Name = "loadingCircle";
            this.loadingCircle.Size = new System.Drawing.Size(120, 120);
            this.loadingCircle.TabIndex = 0;
            // 
            // timerLoop
            // 
            this.timerLoop.Interval = 30;
            this.timerLoop.Tick += new System.EventHandler(this.timerLoop_Tick);
            // 
            // uc_LoadingCircle
            // 
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.loadingCircle);
            this.Name = "uc_LoadingCircle";
            this.Size = new System.Drawing.Size(300, 300);
            this.ResumeLayout(false);
        }
    }
}
