// Stand-in for the MetroFramework WinForms library (not served by NuGet): the colours and fonts
// the stand-in controls fall back to when they do not use custom colours.
using System.Drawing;

namespace MetroFramework.Drawing
{
    public static class MetroPaint
    {
        /// <summary>Background of the light theme.</summary>
        public static readonly Color BackColor = Color.White;

        /// <summary>Text colour of the light theme.</summary>
        public static readonly Color ForeColor = Color.FromArgb(17, 17, 17);

        /// <summary>Border and empty-track colour.</summary>
        public static readonly Color BorderColor = Color.FromArgb(204, 204, 204);

        public static Color StyleColor(MetroColorStyle style)
        {
            return style == MetroColorStyle.White ? Color.White : Color.FromArgb(0, 174, 219);
        }

        /// <summary>The font of the Metro size names: Small is 12 px, Medium 14 px.</summary>
        public static Font GetFont(float pixels)
        {
            return new Font(FontFamily.GenericSansSerif, pixels, GraphicsUnit.Pixel);
        }

        public const float Small = 12f;
        public const float Medium = 14f;
    }
}
