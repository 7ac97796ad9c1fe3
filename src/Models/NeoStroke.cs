/*
 * Represents a pen stroke as a list of points with color, thickness, timestamp and an id, and
 * turns it into a filled outline. preprocessPoints is the main path. It computes Bezier handles
 * with getControlPoint and inserts extra points at sharp corners with getSplitPoints and the de
 * Casteljau helpers. It then offsets each point sideways by its scaled half-width into a left and
 * a right list, whose own handles are fitted as closed paths. The result lands in outpts and is
 * reused until Add, dotFiltering, copyFrom or clear sets cpRecalcRequired again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agent.Models
{
    public class NeoStroke : List<NeoPoint>
    {
        public string uuid;
        public long timestamp;
        public UInt32 color;
        public float thickness;

        /// <summary>
        /// The outline from preprocessPoints: the left-side points followed by the right-side
        /// points, both in stroke order, each with widthHalf set to the scaled half-width.
        /// </summary>
        public List<NeoPoint> outpts = new List<NeoPoint>();
        /// <summary>
        /// True means outpts is stale; preprocessPoints does nothing while it is false.
        /// </summary>
        public bool cpRecalcRequired { get; set; }

        /// <summary>
        /// Without createUuid, uuid stays null until it is assigned or clear() runs.
        /// </summary>
        public NeoStroke(bool createUuid = false)
        {
            if (createUuid)
                this.uuid = Guid.NewGuid().ToString();
            this.thickness = 1;
            this.color = 0;
            this.cpRecalcRequired = true;
        }

        /// <summary>
        /// The finalizer only empties this list and its outline and resets attributes; it frees
        /// nothing outside the object.
        /// </summary>
        ~NeoStroke()
        {
            clear();
        }

        public bool IsEmpty
        {
            get
            {
                return Count == 0;
            }
        }

        /// <summary>
        /// Hides List.Add so that adding marks the outline stale. It runs only when called through
        /// a NeoStroke reference; AddRange, Insert and calls through a List&lt;NeoPoint&gt;
        /// reference leave the flag unchanged.
        /// </summary>
        public new void Add(NeoPoint p)
        {
            cpRecalcRequired = true;
            base.Add(p);
        }

        /// <summary>
        /// Replaces the points with the filtered list and marks the outline stale.
        /// </summary>
        public void dotFiltering()
        {
            List<NeoPoint> flts = SimpleSmoothFilter.simplipy(this);

            this.Clear();
            this.AddRange(flts);
            cpRecalcRequired = true;

            flts.Clear();
        }

        public enum CurveType
        {
            Catmullrom,
            Geometric
        };
        /// <summary>
        /// Builds outpts from the points and caches it until cpRecalcRequired is set again. It also
        /// rewrites the control points of this stroke and inserts split points into it; a rebuild
        /// first removes the split points of the last build.
        /// </summary>
        public void preprocessPoints(NeoStroke.CurveType curveType = CurveType.Catmullrom)
        {
            if (!cpRecalcRequired) return;

            this.outpts.Clear();
            // Corner points inserted by the previous build are dropped so they are not split
            // again; the remaining points keep their old handles until getControlPoint overwrites
            // them.
            this.RemoveAll(p => p.isSplit);

            var pts = this;
            // With zero or one point there is no direction to offset along, so the outline is the
            // points themselves, sharing the same objects.
            if (pts.Count < 2)
            {
                this.outpts.AddRange(pts);
                this.cpRecalcRequired = false;
                return;
            }

            // get control points for path
            this.getControlPoint(pts, false, curveType);

            // divide path
            NeoStroke.getSplitPoints(pts, 0.1f, 60);

            List<NeoPoint> rPts = new List<NeoPoint>();
            List<NeoPoint> lPts = new List<NeoPoint>();

            // For each point, (ox, oy) is the tangent and d its length: the vector from the
            // incoming to the outgoing handle for inner points, and the chord to the single
            // neighbour at either end.
            for (int i = 0; i < pts.Count; i++)
            {
                NeoPoint p = pts[i];

                float ox = p.cpOutX - p.cpInX;
                float oy = p.cpOutY - p.cpInY;
                float d = p.getDistanceInOut();
                float whalf = p.widthHalf * this.thickness;

                if (i == 0)
                {
                    NeoPoint nx = pts[i + 1];
                    ox = nx.x - p.x;
                    oy = nx.y - p.y;
                    d = (float)(Math.Sqrt(ox * ox + oy * oy));
                }
                else if (i == pts.Count - 1)
                {
                    NeoPoint pv = pts[i - 1];
                    ox = p.x - pv.x;
                    oy = p.y - pv.y;
                    d = (float)(Math.Sqrt(ox * ox + oy * oy));
                }

                // Turning the unit tangent a quarter turn gives the normal: a point at (0,0) with
                // tangent (1,0), d 1 and whalf 2 yields (0,2) on the right list and (0,-2) on the
                // left. A zero-length tangent puts both sides on the point.
                if (d != 0)
                {
                    rPts.Add(new NeoPoint(p.x - oy * whalf / d, p.y + ox * whalf / d, whalf, 0));
                    lPts.Add(new NeoPoint(p.x + oy * whalf / d, p.y - ox * whalf / d, whalf, 0));
                }
                else
                {
                    rPts.Add(new NeoPoint(p.x, p.y, whalf, 0));
                    lPts.Add(new NeoPoint(p.x, p.y, whalf, 0));
                }
            }

            // Each side list is fitted as a closed path, so its first and last points take each
            // other as neighbours.
            this.getControlPoint(lPts, true, curveType);
            this.getControlPoint(rPts, true, curveType);

            this.outpts.AddRange(lPts);
            this.outpts.AddRange(rPts);

            rPts.Clear();
            lPts.Clear();

            cpRecalcRequired = false;
        }

        public long getTimeLength()
        {
            long length = 0;

            foreach (var p in this)
            {
                length += p.timestampDelta;
            }

            return length;
        }

        /// <summary>
        /// Writes cpIn and cpOut of every point in pts from its neighbours. Positions are never
        /// changed, so updating earlier points does not alter what later ones read. With closePath
        /// the neighbours wrap around; without it a missing neighbour is the point itself, and that
        /// end's handle lies on the point.
        /// </summary>
        private void getControlPoint(List<NeoPoint> pts, bool closePath, NeoStroke.CurveType curveType)
        {
            NeoPoint p1 = new NeoPoint();
            NeoPoint p2 = new NeoPoint();
            NeoPoint p3 = new NeoPoint();

            for (int i = 0; i < pts.Count; i++)
            {
                NeoPoint p = pts[i];

                p2.setxy(p);
                if (i == 0)
                {
                    if (closePath)
                        p1.setxy(pts[pts.Count - 1]);
                    else
                        p1.setxy(p2);
                }
                else
                {
                    p1.setxy(pts[i - 1]);
                }

                if (i == pts.Count - 1)
                {
                    if (closePath)
                        p3.setxy(pts[0]);
                    else
                        p3.setxy(p2);
                }
                else
                {
                    p3.setxy(pts[i + 1]);
                }

                float d1 = p1.getDistance(p2);
                float d2 = p2.getDistance(p3);

                if (curveType == CurveType.Catmullrom)
                {
                    // The square roots of the chord lengths weight the neighbours, and dl2 and dr2
                    // equal d1 and d2. For p1 (0,0), p2 (1,0), p3 (2,0), px and py are both 6,
                    // cpIn.x is (0+6-2)/6, about 0.667, and cpOut.x is (2+6-0)/6, about 1.333.
                    float dl = (float)Math.Pow(d1, 0.5);
                    float dl2 = dl * dl;
                    float dr = (float)Math.Pow(d2, 0.5);
                    float dr2 = dr * dr;

                    float px;
                    float py;

                    //inner point
                    if ((i != 0) || closePath)
                    {
                        px = 2.0f * dr2 + 3.0f * dr * dl + dl2;
                        py = 3.0f * dr * (dr + dl);
                        // py is 0 when the next point coincides with this one, and the handle then
                        // falls back to the point; the out handle below does the same when the
                        // previous point coincides.
                        if (py != 0)
                            p.setIn((dr2 * p1.x + px * p2.x - dl2 * p3.x) / py
                                , (dr2 * p1.y + px * p2.y - dl2 * p3.y) / py);
                        else
                            p.setIn(p2);
                    }
                    else
                    {
                        p.setIn(p2);
                    }

                    //out point
                    if ((i != (pts.Count - 1)) || closePath)
                    {
                        px = 2*dl2 + 3 * dl * dr + dr2;
                        py = 3 * dl * (dl + dr);
                        if (py != 0)
                            p.setOut((dl2 * p3.x + px * p2.x - dr2 * p1.x) / py
                                , (dl2 * p3.y + px * p2.y - dr2 * p1.y) / py);
                        else
                            p.setOut(p2);
                    }
                    else
                    {
                        p.setOut(p2);
                    }
                }
                else if (curveType == CurveType.Geometric)
                {
                    // Both handles lie on the line through the point parallel to next-to-previous,
                    // split by chord length: kt = 0.4 * d1/(d1+d2). With d1 equal to d2, kt is
                    // 0.2, so cpIn is p2 + 0.2*(p1-p3) and cpOut is p2 - 0.2*(p1-p3).
                    float vx = p1.x - p3.x;
                    float vy = p1.y - p3.y;
                    float t = 0.4f;
                    float kt = t * d1 / (d1 + d2);

                    if ((i != 0) || closePath)
                    {
                        p.setIn(p2.x + vx * kt, p2.y + vy * kt);
                    }
                    else
                    {
                        p.setIn(p2);
                    }

                    if ((i != pts.Count - 1) || closePath)
                    {
                        p.setOut(p2.x + vx * (kt - t), p2.y + vy * (kt - t));
                    }
                    else
                    {
                        p.setOut(p2);
                    }
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Shifts the points and their handles only; outpts keeps its coordinates, and
        /// cpRecalcRequired is left as it was.
        /// </summary>
        public void moveRelativeXY(float dx, float dy)
        {
            foreach (var p in this)
            {
                p.x += dx;
                p.y += dy;
                p.cpInX += dx;
                p.cpInY += dy;
                p.cpOutX += dx;
                p.cpOutY += dy;
            }
        }

        /// <summary>
        /// Mean squared distance of the points from their centroid: for (0,0) and (2,0) the mean is
        /// (1,0), each squared distance is 1, and the result is 1.
        /// </summary>
        public float getDotVariance()
        {
            NeoPoint sum = new NeoPoint();
            NeoPoint mean = new NeoPoint();

            foreach (var pt in this) sum += pt;
            mean = sum / this.Count;

            float v = 0;
            int counting = 0;
            foreach (var pt in this)
            {
                var d = pt - mean;
                v += (d.x * d.x + d.y * d.y);
                counting++;
            }

            return (v / this.Count);
        }

        public NeoStroke clone()
        {
            NeoStroke newStroke = new NeoStroke();
            newStroke.copyFrom(this);
            return newStroke;
        }

        public void copyAttributeFrom(NeoStroke other)
        {
            this.uuid = other.uuid;
            this.timestamp = other.timestamp;
            this.thickness = other.thickness;
            this.color = other.color;
        }

        /// <summary>
        /// Deep copy: clear() resets everything, then every point and outline point is copied into
        /// a new object. Add sets cpRecalcRequired, so it ends true, and the next preprocessPoints
        /// rebuilds outpts even though they were copied.
        /// </summary>
        public void copyFrom(NeoStroke other)
        {
            this.clear();

            for (int i = 0; i < other.Count; i++)
            {
                NeoPoint newPoint = new NeoPoint();
                newPoint.copyFrom(other[i]);
                this.Add(newPoint);
            }

            for (int i = 0; i < other.outpts.Count; i++)
            {
                NeoPoint p = new NeoPoint();
                p.copyFrom(other.outpts[i]);
                this.outpts.Add(p);
            }

            copyAttributeFrom(other);
        }

        public void clear()
        {
            this.Clear();
            this.outpts.Clear();
            this.cpRecalcRequired = true;

            this.uuid = "";
            this.thickness = 1;
            this.color = 0;
            this.timestamp = 0;
        }

        /// <summary>
        /// Tests each inner point: when SimpleSmoothFilter.getAngle for it and its two neighbours
        /// is below t_angle, the incoming curve is split at 1-t and the outgoing curve at t. This
        /// inserts two isSplit points close to the corner. Fewer than three points leaves nothing
        /// to test.
        /// </summary>
        static void getSplitPoints(List<NeoPoint> pts, float t, float t_angle)
        {
            int size = pts.Count;
            if (size < 3) return;

            const int depth = 1;
            float t2 = 1.0f - t;
            int i = 1;
            while (i < pts.Count - depth)
            {
                float a = SimpleSmoothFilter.getAngle(pts[i - depth], pts[i], pts[i + depth]);
                if (a < t_angle)
                {
                    var str1 = getPoint12(pts[i - depth], t2);
                    var str2 = getPoint34(pts[i], t2);

                    // arc1 lies on the incoming curve, 0.9 of the way along for the 0.1 that
                    // preprocessPoints passes; str1 and str2 are the shortened handles of the two
                    // halves and replace the old handles around it.
                    var arc1 = getSplitPoint(pts[i - depth], pts[i], t2);
                    var d1 = arc1.getDistance(pts[i-depth]);
                    var d2 = arc1.getDistance(pts[i]);
                    var dt = d1 + d2;
                    // Width is interpolated by position between the two points' half-widths:
                    // widths 1 and 3 with distances 9 and 1 give 1 + 2*0.9 = 2.8.
                    float V = pts[i - depth].widthHalf + (pts[i].widthHalf - pts[i - depth].widthHalf) * (d1 / dt);
                    arc1.widthHalf = V;

                    pts[i - depth].setOut(str1);
                    pts.Insert(i, arc1);
                    pts[i + 1].setIn(str2);

                    var str3 = getPoint12(pts[i + 1], t);
                    var str4 = getPoint34(pts[i + 2], t);

                    var arc2 = getSplitPoint(pts[i + 1], pts[i + 2], t);
                    d1 = arc2.getDistance(pts[i+1]);
                    d2 = arc2.getDistance(pts[i+2]);
                    dt = d1 + d2;
                    V = pts[i + 1].widthHalf + (pts[i + 2].widthHalf - pts[i + 1].widthHalf) * (d1 / dt);
                    arc2.widthHalf = V;

                    pts[i + 1].setOut(str3);
                    pts.Insert(i + 2, arc2);
                    pts[i + 3].setIn(str4);

                    // Two points were inserted, so i+2 is arc2, and the next test is at arc2,
                    // between the corner and the following original point.
                    i += 2;
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Handle of the first half when the curve leaving pts1 is split at t: the point t of the
        /// way from pts1 to its out handle.
        /// </summary>
        static NeoPoint getPoint12(NeoPoint pts1, float t)
        {
            float x1 = pts1.x;
            float y1 = pts1.y;
            float x2 = pts1.cpOutX;
            float y2 = pts1.cpOutY;

            float x = (x2 - x1) * t + x1;
            float y = (y2 - y1) * t + y1;

            return new NeoPoint(x, y, 0);
        }

        /// <summary>
        /// Handle of the second half when the curve arriving at pts2 is split at t: t of the way
        /// from pts2's in handle to pts2.
        /// </summary>
        static NeoPoint getPoint34(NeoPoint pts2, float t)
        {
            float x3 = pts2.cpInX;
            float y3 = pts2.cpInY;
            float x1 = pts2.x;
            float y1 = pts2.y;

            float x = (x1 - x3) * t + x3;
            float y = (y1 - y3) * t + y3;

            return new NeoPoint(x, y, 0);
        }

        /// <summary>
        /// De Casteljau subdivision at t of the cubic pts1, pts1.cpOut, pts2.cpIn, pts2. The
        /// returned point is on the curve, its handles are the two second-level points, and the
        /// caller sets its widthHalf.
        /// </summary>
        static NeoPoint getSplitPoint(NeoPoint pts1, NeoPoint pts2, float t)
        {
            float x1 = pts1.x;
            float y1 = pts1.y;
            float x2 = pts1.cpOutX;
            float y2 = pts1.cpOutY;
            float x3 = pts2.cpInX;
            float y3 = pts2.cpInY;
            float x4 = pts2.x;
            float y4 = pts2.y;

            float x12 = (x2 - x1) * t + x1;
            float y12 = (y2 - y1) * t + y1;
            float x23 = (x3 - x2) * t + x2;
            float y23 = (y3 - y2) * t + y2;
            float x34 = (x4 - x3) * t + x3;
            float y34 = (y4 - y3) * t + y3;

            float x123 = (x23 - x12) * t + x12;
            float y123 = (y23 - y12) * t + y12;
            float x234 = (x34 - x23) * t + x23;
            float y234 = (y34 - y23) * t + y23;

            float x1234 = (x234 - x123) * t + x123;
            float y1234 = (y234 - y123) * t + y123;

            NeoPoint newPoint = new NeoPoint(x1234, y1234, 0);
            newPoint.setIn(x123, y123);
            newPoint.setOut(x234, y234);
            newPoint.isSplit = true;
            return newPoint;
        }
    }
}
