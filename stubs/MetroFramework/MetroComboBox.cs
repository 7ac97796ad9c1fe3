// Stand-in for the MetroFramework WinForms library (not served by NuGet): MetroComboBox, a plain
// drop-down list (no typing) with the Metro font size and the custom-colour switches.
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    public class MetroComboBox : ComboBox
    {
        private MetroComboBoxSize fontSize;
        private bool useCustomBackColor;
        private bool useCustomForeColor;

        public MetroComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Font = MetroPaint.GetFont(MetroPaint.Small);
        }

        public MetroComboBoxSize FontSize
        {
            get { return fontSize; }
            set { fontSize = value; Font = MetroPaint.GetFont(MetroPaint.Small); }
        }

        public bool UseSelectable { get; set; }

        /// <summary>Kept; the list is drawn by the ComboBox itself.</summary>
        public bool UseStyleColors { get; set; }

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
