namespace BrareNor.Model
{
    /// <summary>
    /// A rectangle on a page that runs an action (Param) when a stroke touches it. Bounds are in
    /// nproj units, which are dot coordinates times 6.72.
    /// </summary>
    public class Symbol : ISymbol
    {
        public int Page { get; set; }
        public string Param { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        /// <summary>
        /// True when the rectangle (x, y, w, h) lies inside the symbol, edges included; with w and
        /// h zero it tests one point.
        /// </summary>
        public bool Contains(float x, float y, float w, float h)
        {
            return X <= x && x + w <= X + Width && Y <= y && y + h <= Y + Height;
        }
    }
}
