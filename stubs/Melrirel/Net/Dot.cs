// Stand-in for the pen maker's SDK (outside code): dot, stroke and offline-note data types, with
// only the members this project calls.
using System.Collections.Generic;

namespace Melrirel.Net
{
    public enum DotTypes
    {
        PEN_DOWN, PEN_MOVE, PEN_UP, PEN_HOVER
    }

    /// <summary>One sample of the pen tip on a page (Section.Owner.Note.Page).</summary>
    public class Dot
    {
        public float X { get; set; }
        public float Y { get; set; }
        public int Section { get; set; }
        public int Owner { get; set; }
        public int Note { get; set; }
        public int Page { get; set; }
        public int Force { get; set; }
        public long Timestamp { get; set; }
        public DotTypes DotType { get; set; }
        public int Color { get; set; }
        public int TiltX { get; set; }
        public int TiltY { get; set; }
        public int Twist { get; set; }

        public override string ToString()
        {
            return $"{DotType} {Section}.{Owner}.{Note}.{Page} ({X}, {Y}) force {Force} time {Timestamp}";
        }
    }

    /// <summary>A stroke read back from a pen's memory: its dots in order.</summary>
    public class Stroke : List<Dot>
    {
        public int Section { get; set; }
        public int Owner { get; set; }
        public int Note { get; set; }
    }

    /// <summary>A note of which the pen holds strokes in its memory.</summary>
    public class OfflineDataInfo
    {
        public int Section { get; set; }
        public int Owner { get; set; }
        public int Note { get; set; }

        public override string ToString()
        {
            return $"{Section}.{Owner}.{Note}";
        }
    }
}
