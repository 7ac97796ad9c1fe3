/*
 * Shows a borderless, topmost message window that closes itself after timeout milliseconds, or
 * stays until closed when timeout is -1. By default the constructor also shows it and pumps
 * pending messages so it paints at once.
 */
using System;
using System.Windows.Forms;

namespace Agent.Dialogs
{
    public partial class ToastMessage : Form
    {
        Timer timer;

        public ToastMessage(string msg, int timeout, bool modaless = true)
        {
            InitializeComponent();
            Initialize();

            label_msg.Text = msg;

            if (timeout != -1)
            {
                timer = new Timer();
                timer.Interval = timeout;
                timer.Tick += new EventHandler(OnTimer);
                timer.Start();
            }
            if (modaless)
            {
                Show();
                Application.DoEvents();
            }
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parms = base.CreateParams;
                // Adds one extra window-class style bit to those the base form requests.
                parms.ClassStyle = parms.ClassStyle | 0x00020000;
                return parms;
            }
        }
        void OnTimer(Object source, EventArgs e)
        {
            // One-shot: the timer is stopped before closing so it cannot fire again.
            timer.Stop();
            Close();
        }
        private void Initialize()
        {
            this.SuspendLayout();
            // 
            // ToastMessage
            // 
            this.Name = "ToastMessage";
            this.ResumeLayout(false);
        }
    }
}
