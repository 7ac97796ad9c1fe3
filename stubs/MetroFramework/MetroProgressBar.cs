// Stand-in for the MetroFramework WinForms library (not served by NuGet): MetroProgressBar, a flat
// bar filled to Value/Maximum in ForeColor (the accent colour unless custom).
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    /// <summary>
    /// Fills the grey bar with ForeColor for Width × min(Value, Maximum) / Maximum pixels, none
    /// when either is 0 or below: Value 50 of 100 on 200 pixels fills 100.
    /// </summary>
    public class MetroProgressBar : Control
    {
        private bool useCustomForeColor;
        private int maximum = 100;
        private int value;

        public MetroProgressBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, false);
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

        public bool UseCustomForeColor
        {
            get { return useCustomForeColor; }
            set { useCustomForeColor = value; OnForeColorChanged(System.EventArgs.Empty); }
        }

        public override Color ForeColor
        {
            get { return useCustomForeColor ? base.ForeColor : MetroPaint.StyleColor(MetroColorStyle.Blue); }
            set { base.ForeColor = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(MetroPaint.BorderColor);
            if (maximum > 0 && value > 0)
            {
                int filled = (int)((long)Width * System.Math.Min(value, maximum) / maximum);
                using (var brush = new SolidBrush(ForeColor))
                {
                    g.FillRectangle(brush, 0, 0, filled, Height);
                }
            }
            base.OnPaint(e);
        }
    }
}
