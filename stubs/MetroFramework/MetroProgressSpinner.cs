// Stand-in for the MetroFramework WinForms library (not served by NuGet): MetroProgressSpinner,
// a control that draws an arc of Value/Maximum of a circle (a quarter when Value is 0) and turns
// it while Spinning.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    /// <summary>
    /// Draws a blue arc of Value/Maximum of a turn (90 degrees when either is 0 or less); a 50 ms
    /// timer, running from construction and switched by Spinning, adds 15 degrees per tick while
    /// Visible, a full turn in 24 ticks.
    /// </summary>
    public class MetroProgressSpinner : Control
    {
        private readonly Timer timer = new Timer { Interval = 50 };
        private bool useCustomBackColor;
        private int maximum = 100;
        private int value;
        private float angle;

        public MetroProgressSpinner()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            timer.Tick += (s, e) =>
            {
                if (Visible)
                {
                    angle = (angle + 15f) % 360f;
                    Invalidate();
                }
            };
            timer.Start();
        }

        public int Maximum
        {
            get { return maximum; }
            set { maximum = value; Invalidate(); }
        }

        public int Value
        {
            get { return value; }
            set { this.value = value; Invalidate(); }
        }

        public bool Spinning
        {
            get { return timer.Enabled; }
            set { timer.Enabled = value; }
        }

        public bool UseSelectable { get; set; }

        public bool UseCustomBackColor
        {
            get { return useCustomBackColor; }
            set { useCustomBackColor = value; OnBackColorChanged(System.EventArgs.Empty); }
        }

        public override Color BackColor
        {
            get { return useCustomBackColor ? base.BackColor : MetroPaint.BackColor; }
            set { base.BackColor = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            float sweep = value > 0 && maximum > 0 ? 360f * System.Math.Min(value, maximum) / maximum : 90f;
            float thickness = System.Math.Max(2f, System.Math.Min(Width, Height) / 10f);
            RectangleF r = new RectangleF(thickness, thickness, Width - 2 * thickness - 1, Height - 2 * thickness - 1);
            using (var pen = new Pen(MetroPaint.StyleColor(MetroColorStyle.Blue), thickness))
            {
                g.DrawArc(pen, r, angle - 90f, sweep);
            }
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
