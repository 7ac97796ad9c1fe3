// Stand-in for the MetroFramework WinForms library (not served by NuGet): MetroForm, a borderless
// Form that paints its own flat frame. Only the members the project sets: Style and Resizable.
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Forms
{
    /// <summary>
    /// Paints its own frame on a borderless form: a 5-pixel stripe in the Style colour, Text in a
    /// 24-pixel font, a grey outline and, when Resizable, a dotted grip in the 12-pixel lower-right
    /// corner. A left press in the normal state that hits the grip resizes, else one above
    /// Padding.Top moves, by the cursor's offset from the press, until release.
    /// </summary>
    public class MetroForm : Form
    {
        private const int GripSize = 12;

        private MetroColorStyle style = MetroColorStyle.Blue;
        private bool resizable = true;
        private bool moving;
        private bool sizing;
        private Point dragStart;
        private Point startLocation;
        private Size startSize;

        public MetroForm()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = MetroPaint.BackColor;
            Padding = new Padding(20, 60, 20, 20);
        }

        /// <summary>Colour of the stripe along the top edge.</summary>
        public MetroColorStyle Style
        {
            get { return style; }
            set { style = value; Invalidate(); }
        }

        /// <summary>When true, dragging the grip in the lower right corner resizes the form.</summary>
        public bool Resizable
        {
            get { return resizable; }
            set { resizable = value; Invalidate(); }
        }

        private Rectangle GripBounds
        {
            get { return new Rectangle(ClientSize.Width - GripSize, ClientSize.Height - GripSize, GripSize, GripSize); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (var stripe = new SolidBrush(MetroPaint.StyleColor(style)))
            {
                g.FillRectangle(stripe, 0, 0, ClientSize.Width, 5);
            }
            if (!string.IsNullOrEmpty(Text))
            {
                using (Font font = MetroPaint.GetFont(24f))
                {
                    TextRenderer.DrawText(g, Text, font, new Point(20, 20), ForeColor);
                }
            }
            if (resizable)
            {
                using (var dots = new SolidBrush(MetroPaint.BorderColor))
                {
                    Rectangle r = GripBounds;
                    for (int y = 2; y < GripSize; y += 4)
                    {
                        for (int x = GripSize - y; x < GripSize; x += 4)
                        {
                            g.FillRectangle(dots, r.X + x, r.Y + y, 2, 2);
                        }
                    }
                }
            }
            using (var pen = new Pen(MetroPaint.BorderColor))
            {
                g.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
            base.OnPaint(e);
        }

        // The band above Padding.Top acts as the title bar: dragging it moves the form.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && WindowState == FormWindowState.Normal)
            {
                dragStart = Cursor.Position;
                startLocation = Location;
                startSize = Size;
                sizing = resizable && GripBounds.Contains(e.Location);
                moving = !sizing && e.Y < Padding.Top;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point p = Cursor.Position;
            if (moving)
            {
                Location = new Point(startLocation.X + p.X - dragStart.X, startLocation.Y + p.Y - dragStart.Y);
            }
            else if (sizing)
            {
                Size = new Size(startSize.Width + p.X - dragStart.X, startSize.Height + p.Y - dragStart.Y);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            moving = false;
            sizing = false;
            base.OnMouseUp(e);
        }
    }
}
