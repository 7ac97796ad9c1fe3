// Stand-in for the MetroFramework WinForms library (not served by NuGet): MetroLabel, a plain
// Label with the Metro font size/weight and the custom-colour switch.
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    /// <summary>
    /// A Label: setting FontSize gives a 12-pixel font and FontWeight a regular one, whatever the
    /// value; ForeColor is MetroPaint's unless UseCustomForeColor.
    /// </summary>
    public class MetroLabel : Label
    {
        private MetroLabelSize fontSize;
        private MetroLabelWeight fontWeight;
        private bool useCustomForeColor;

        public MetroLabel()
        {
            Font = MetroPaint.GetFont(MetroPaint.Small);
        }

        public MetroLabelSize FontSize
        {
            get { return fontSize; }
            set { fontSize = value; Font = MetroPaint.GetFont(MetroPaint.Small); }
        }

        public MetroLabelWeight FontWeight
        {
            get { return fontWeight; }
            set { fontWeight = value; Font = new Font(Font, FontStyle.Regular); }
        }

        public bool UseCustomForeColor
        {
            get { return useCustomForeColor; }
            set { useCustomForeColor = value; OnForeColorChanged(System.EventArgs.Empty); }
        }

        public override Color ForeColor
        {
            get { return useCustomForeColor ? base.ForeColor : MetroPaint.ForeColor; }
            set { base.ForeColor = value; }
        }
    }
}
