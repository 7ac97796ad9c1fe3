using System.Drawing;
using System.Globalization;
using System.Text;

namespace Agent
{
    /// <summary>
    /// Builds an SVG document of strokes: each stroke is one path element of M, L and C commands.
    /// </summary>
    public class SVG
    {
        private readonly float width;
        private readonly float height;
        private readonly StringBuilder body = new StringBuilder();

        public SVG(float width, float height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Opens a path drawn in color (its alpha becomes the opacity), thickness times lineScale
        /// wide, with round caps and joins when roundCap is set, and filled instead of stroked
        /// when fill is set.
        /// </summary>
        public void StartStroke(Color color, float thickness, float lineScale, bool roundCap, bool fill)
        {
            string rgb = string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            string opacity = Num(color.A / 255f);
            if (fill)
            {
                body.AppendFormat("<path fill=\"{0}\" fill-opacity=\"{1}\" stroke=\"none\" d=\"", rgb, opacity);
            }
            else
            {
                string cap = roundCap ? "round" : "butt";
                string join = roundCap ? "round" : "miter";
                body.AppendFormat("<path fill=\"none\" stroke=\"{0}\" stroke-opacity=\"{1}\" stroke-width=\"{2}\" stroke-linecap=\"{3}\" stroke-linejoin=\"{4}\" d=\"",
                    rgb, opacity, Num(thickness * lineScale), cap, join);
            }
        }

        public void MoveTo(float x, float y)
        {
            body.Append("M" + Num(x) + " " + Num(y) + " ");
        }

        public void LineTo(float x, float y)
        {
            body.Append("L" + Num(x) + " " + Num(y) + " ");
        }

        public void CurveTo(float x1, float y1, float x2, float y2, float x, float y)
        {
            body.Append("C" + Num(x1) + " " + Num(y1) + " " + Num(x2) + " " + Num(y2) + " " + Num(x) + " " + Num(y) + " ");
        }

        public void EndStroke()
        {
            body.Append("\"/>\n");
        }

        public string Generate()
        {
            return string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\">\n{2}</svg>\n",
                Num(width), Num(height), body);
        }

        private static string Num(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
