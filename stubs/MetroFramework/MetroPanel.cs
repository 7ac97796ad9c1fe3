// Stand-in for the MetroFramework WinForms library (not served by NuGet): MetroPanel, a Panel
// that shows its BackColor/ForeColor only when told to use custom colours. The scrollbar
// settings are kept; scrolling itself is the Panel's own (AutoScroll).
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    public class MetroPanel : Panel
    {
        private bool useCustomBackColor;
        private bool useCustomForeColor;

        public MetroThemeStyle Theme { get; set; }

        public bool HorizontalScrollbar { get; set; }
        public bool HorizontalScrollbarBarColor { get; set; }
        public bool HorizontalScrollbarHighlightOnWheel { get; set; }
        public int HorizontalScrollbarSize { get; set; }

        public bool VerticalScrollbar { get; set; }
        public bool VerticalScrollbarBarColor { get; set; }
        public bool VerticalScrollbarHighlightOnWheel { get; set; }
        public int VerticalScrollbarSize { get; set; }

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
    }
}
