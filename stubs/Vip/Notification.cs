// Stand-in for the Vip.Notification WinForms library (not served by NuGet): Alert.ShowCustom, a
// small top-most borderless toast in the lower right corner of the screen that shows an image and
// a text on a colour and closes itself after the given time.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Vip.Notification
{
    public static class Alert
    {
        /// <summary>Shows text (and image when not null) on color for ms milliseconds.</summary>
        public static void ShowCustom(string text, int ms, Image image, Color color)
        {
            // Pen events arrive on other threads; the toast needs the UI thread's message loop.
            Form ui = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (ui != null && ui.InvokeRequired)
            {
                ui.BeginInvoke((MethodInvoker)(() => ShowCustom(text, ms, image, color)));
                return;
            }
            new AlertForm(text, ms, image, color).Show();
        }

        private class AlertForm : Form
        {
            private readonly Timer timer = new Timer();

            public AlertForm(string text, int ms, Image image, Color color)
            {
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.Manual;
                ShowInTaskbar = false;
                TopMost = true;
                BackColor = color;
                Size = new Size(340, 80);
                // Stacks above the toasts that are still open.
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                int top = area.Bottom;
                foreach (Form open in Application.OpenForms)
                {
                    if (open is AlertForm)
                    {
                        top = Math.Min(top, open.Top);
                    }
                }
                Location = new Point(area.Right - Width - 10, top - Height - 10);
                Font = new Font(FontFamily.GenericSansSerif, 10f);

                int textLeft = 15;
                if (image != null)
                {
                    var picture = new PictureBox
                    {
                        Image = image,
                        SizeMode = PictureBoxSizeMode.Zoom,
                        Bounds = new Rectangle(15, 16, 48, 48)
                    };
                    picture.Click += (s, e) => Close();
                    Controls.Add(picture);
                    textLeft = 75;
                }
                var label = new Label
                {
                    Text = text,
                    ForeColor = color.GetBrightness() > 0.6f ? Color.Black : Color.White,
                    TextAlign = ContentAlignment.MiddleLeft,
                    Bounds = new Rectangle(textLeft, 5, Width - textLeft - 10, Height - 10)
                };
                label.Click += (s, e) => Close();
                Controls.Add(label);
                Click += (s, e) => Close();

                timer.Interval = ms;
                timer.Tick += (s, e) => Close();
                timer.Start();
            }

            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }

            protected override void OnFormClosed(FormClosedEventArgs e)
            {
                timer.Dispose();
                base.OnFormClosed(e);
            }
        }
    }
}
