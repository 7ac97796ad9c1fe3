// Stand-in for the MetroFramework WinForms library (not served by NuGet): MetroToggle, a CheckBox
// drawn as an on/off switch with its state ("On"/"Off") written beside it.
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    public class MetroToggle : CheckBox
    {
        private const int SwitchWidth = 50;

        private bool useCustomBackColor;
        private bool useCustomForeColor;

        public MetroToggle()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Font = MetroPaint.GetFont(MetroPaint.Small);
        }

        public bool UseSelectable { get; set; }

        public bool UseCustomBackColor
        {
            get { return useCustomBackColor; }
            set { useCustomBackColor = value; OnBackColorChanged(System.EventArgs.Empty); }
        }

        public bool UseCustomForeColor
        {
            get { return useCustomForeColor; }
            set { useCustomForeColor = value; OnForeColorChanged(System.EventArgs.Empty); }
        }

        public override Color BackColor
        {
            get { return useCustomBackColor ? base.BackColor : MetroPaint.BackColor; }
            set { base.BackColor = value; }
        }

        public override Color ForeColor
        {
            get { return useCustomForeColor ? base.ForeColor : MetroPaint.ForeColor; }
            set { base.ForeColor = value; }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size text = TextRenderer.MeasureText("Off", Font);
            return new Size(text.Width + 4 + SwitchWidth, System.Math.Max(16, text.Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);

            Rectangle track = new Rectangle(Width - SwitchWidth, 0, SwitchWidth - 1, Height - 1);
            Color on = Enabled ? MetroPaint.StyleColor(MetroColorStyle.Blue) : MetroPaint.BorderColor;
            using (var fill = new SolidBrush(Checked ? on : Color.FromArgb(153, 153, 153)))
            using (var knob = new SolidBrush(Enabled ? MetroPaint.ForeColor : MetroPaint.BorderColor))
            {
                g.FillRectangle(fill, track);
                int knobWidth = 12;
                int x = Checked ? track.Right - knobWidth : track.X;
                g.FillRectangle(knob, x, 0, knobWidth, Height);
            }

            Rectangle textArea = new Rectangle(0, 0, Width - SwitchWidth - 4, Height);
            TextRenderer.DrawText(g, Checked ? "On" : "Off", Font, textArea, Enabled ? ForeColor : SystemColors.GrayText,
                                  TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        }
    }
}
