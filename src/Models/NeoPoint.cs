/*
 * Holds one sampled pen point: its position, half-width, time delta and the two cubic Bezier
 * handles around it, plus vector arithmetic over position and handles. NeoStroke fills the
 * handles, reads them to split curves and build outlines, and uses the operators to average
 * points. toPixel maps a point into pixels with per-axis factors from dpi and an offset.
 * adjustPenWidthToMinMax keeps the width between two static bounds.
 */
using System;
using System.Drawing;

namespace Agent.Models
{
    public class NeoPoint
    {
        /// <summary>
        /// widthHalf is half the stroke width at this point; NeoStroke.preprocessPoints multiplies
        /// it by the stroke's thickness to place the outline on each side.
        /// </summary>
        public float x, y, widthHalf;
        /// <summary>
        /// A byte, so each delta is 0 to 255; NeoStroke.getTimeLength sums these into a long.
        /// </summary>
        public byte timestampDelta;

        /// <summary>
        /// Cubic Bezier handles, as NeoStroke.getSplitPoint reads them: cpIn is the handle on the
        /// segment arriving at this point and cpOut the one on the segment leaving it. The non-copy
        /// constructors set them to 0.
        /// </summary>
        public float cpInX, cpInY, cpOutX, cpOutY;

        /// <summary>Marks a point that NeoStroke.preprocessPoints inserted at a corner.</summary>
        public bool isSplit;

        public static float penWidthInchHalf { get; } = 0.00984252f;
        /// <summary>
        /// One thousandth of the maximum; adjustPenWidthToMinMax never lets widthHalf drop below
        /// this.
        /// </summary>
        public static float penMinWidthInchHalf { get; } = penWidthInchHalf * 0.001f;

        public NeoPoint()
        {
            x = 0;
            y = 0;
            widthHalf = 0;
            timestampDelta = 0;

            cpInX = cpInY = cpOutX = cpOutY = 0;
        }

        /// <summary>
        /// Copies every field, isSplit included; the other constructors leave isSplit false.
        /// </summary>
        public NeoPoint(NeoPoint other)
        {
            x = other.x;
            y = other.y;
            widthHalf = other.widthHalf;
            timestampDelta = other.timestampDelta;

            cpInX = other.cpInX;
            cpInY = other.cpInY;
            cpOutX = other.cpOutX;
            cpOutY = other.cpOutY;
            isSplit = other.isSplit;
        }

        public NeoPoint(float x, float y, float widthHalf, byte timeDelta = 0)
        {
            this.x = x;
            this.y = y;
            this.widthHalf = widthHalf;
            this.timestampDelta = timeDelta;

            cpInX = cpInY = cpOutX = cpOutY = 0;
        }

        /// <summary>
        /// Clamps widthHalf into [penMinWidthInchHalf, penWidthInchHalf]; for example 0.02 becomes
        /// 0.00984252, and 0 becomes 0.00000984252.
        /// </summary>
        public void adjustPenWidthToMinMax()
        {
            if (this.widthHalf < penMinWidthInchHalf)
            {
                this.widthHalf = penMinWidthInchHalf;
            }
            else if (this.widthHalf > penWidthInchHalf)
            {
                this.widthHalf = penWidthInchHalf;
            }
            
        }

        /// <summary>
        /// Returns a new point whose position and both handles are scaled per axis by dpi[0] and
        /// dpi[1] and then shifted by offsetPt; isSplit is not carried over.
        /// </summary>
        public NeoPoint toPixel(float[] dpi, PointF offsetPt, bool isMidPoint= true)
        {
            NeoPoint p = new NeoPoint();
            p.x = this.x * dpi[0] + offsetPt.X;
            p.y = this.y * dpi[1] + offsetPt.Y;
            p.cpInX = this.cpInX * dpi[0] + offsetPt.X;
            p.cpInY = this.cpInY * dpi[1] + offsetPt.Y;
            p.cpOutX = this.cpOutX * dpi[0] + offsetPt.X;
            p.cpOutY = this.cpOutY * dpi[1] + offsetPt.Y;

            // Width and time delta are copied only with isMidPoint; otherwise both stay 0. The
            // width is clamped before it is scaled by dpi[0] alone, so the bounds apply to the
            // unscaled width.
            if (isMidPoint)
            {
                p.widthHalf = widthHalf;
                p.adjustPenWidthToMinMax();
                p.widthHalf *= dpi[0];

                p.timestampDelta = timestampDelta;
            }

            return p;
        }

        public void setxy(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public void setxy(NeoPoint other)
        {
            x = other.x;
            y = other.y;
        }
        public void setIn(float x, float y)
        {
            this.cpInX = x;
            this.cpInY = y;
        }

        /// <summary>
        /// Takes p's position, not p's handles, as this point's incoming handle; setOut(NeoPoint)
        /// does the same for the outgoing one.
        /// </summary>
        public void setIn(NeoPoint p)
        {
            this.cpInX = p.x;
            this.cpInY = p.y;
        }

        public void setOut(float x, float y)
        {
            this.cpOutX = x;
            this.cpOutY = y;
        }

        public void setOut(NeoPoint p)
        {
            this.cpOutX = p.x;
            this.cpOutY = p.y;
        }
        public float getDistance(NeoPoint p)
        {
            float dx = p.x - this.x;
            float dy = p.y - this.y;
            return ((float)Math.Sqrt(dx * dx + dy * dy));
        }

        /// <summary>
        /// Length between the two handles; preprocessPoints divides by it to turn the handle
        /// direction into a unit normal.
        /// </summary>
        public float getDistanceInOut()
        {
            float dx = cpInX - cpOutX;
            float dy = cpInY - cpOutY;
            return ((float)Math.Sqrt(dx * dx + dy * dy));
        }
        /// <summary>
        /// Position only, scaled by dpi with no offset and no width, unlike the overload above.
        /// </summary>
        public PointF toPixel(float[] dpi)
        {
            PointF pt = new PointF();
            pt.X = x * dpi[0];
            pt.Y = y * dpi[1];
            return (pt);
        }

        public void copyFrom(NeoPoint other)
        {
            this.x = other.x;
            this.y = other.y;
            this.widthHalf = other.widthHalf;
            this.timestampDelta = other.timestampDelta;

            this.cpInX = other.cpInX;
            this.cpInY = other.cpInY;
            this.cpOutX = other.cpOutX;
            this.cpOutY = other.cpOutY;
            this.isSplit = other.isSplit;
        }

        /// <summary>
        /// The arithmetic operators act on position and handles only; the result is a fresh point
        /// whose widthHalf and timestampDelta are 0 and isSplit false. NeoStroke.getDotVariance
        /// sums and divides points with them.
        /// </summary>
        public static NeoPoint operator +(NeoPoint p1, NeoPoint p2)
        {
            NeoPoint result = new NeoPoint();
            result.x = p1.x + p2.x;
            result.y = p1.y + p2.y;
            result.cpInX = p1.cpInX + p2.cpInX;
            result.cpInY = p1.cpInY + p2.cpInY;
            result.cpOutX = p1.cpOutX + p2.cpOutX;
            result.cpOutY = p1.cpOutY + p2.cpOutY;
            return result;
        }

        public static NeoPoint operator -(NeoPoint p1, NeoPoint p2)
        {
            NeoPoint result = new NeoPoint();
            result.x = p1.x - p2.x;
            result.y = p1.y - p2.y;
            result.cpInX = p1.cpInX - p2.cpInX;
            result.cpInY = p1.cpInY - p2.cpInY;
            result.cpOutX = p1.cpOutX - p2.cpOutX;
            result.cpOutY = p1.cpOutY - p2.cpOutY;
            return result;
        }

        public static NeoPoint operator /(NeoPoint p1, float n)
        {
            NeoPoint result = new NeoPoint();
            result.x = p1.x / n;
            result.y = p1.y / n;
            result.cpInX = p1.cpInX / n;
            result.cpInY = p1.cpInY / n;
            result.cpOutX = p1.cpOutX / n;
            result.cpOutY = p1.cpOutY / n;
            return result;
        }

        /// <summary>
        /// n is an int, but each coordinate is a float, so the division is in float: 3 divided by 2
        /// gives 1.5.
        /// </summary>
        public static NeoPoint operator /(NeoPoint p1, int n)
        {
            NeoPoint result = new NeoPoint();
            result.x = p1.x / n;
            result.y = p1.y / n;
            result.cpInX = p1.cpInX / n;
            result.cpInY = p1.cpInY / n;
            result.cpOutX = p1.cpOutX / n;
            result.cpOutY = p1.cpOutY / n;
            return result;
        }

        /// <summary>
        /// The scalar-first forms delegate to the point-first ones, so n * p equals p * n.
        /// </summary>
        public static NeoPoint operator *(float n, NeoPoint p1)
        {
            return p1 * n;
        }

        public static NeoPoint operator *(int n, NeoPoint p1)
        {
            return p1 * n;
        }

        public static NeoPoint operator *(NeoPoint p1, float n)
        {
            NeoPoint result = new NeoPoint();
            result.x = p1.x * n;
            result.y = p1.y * n;
            result.cpInX = p1.cpInX * n;
            result.cpInY = p1.cpInY * n;
            result.cpOutX = p1.cpOutX * n;
            result.cpOutY = p1.cpOutY * n;
            return result;
        }

        public static NeoPoint operator *(NeoPoint p1, int n)
        {
            NeoPoint result = new NeoPoint();
            result.x = p1.x * n;
            result.y = p1.y * n;
            result.cpInX = p1.cpInX * n;
            result.cpInY = p1.cpInY * n;
            result.cpOutX = p1.cpOutX * n;
            result.cpOutY = p1.cpOutY * n;
            return result;
        }

    }
}
