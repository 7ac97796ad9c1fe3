/*
 * Extends the pen Dot with in and out control-point coordinates, a short delta time and a float
 * force. Constructors start from nothing, from a bare position, or from every listed field of an
 * existing Dot. Small helpers set the control points and measure Euclidean distances.
 */
using Melrirel.Net;
using System;

namespace Agent.Models
{
    public class CDot : Dot
    {
        public float cpInX, cpInY, cpOutX, cpOutY;
        public Int16 deltaTime;
        public float fForce;

        public CDot()
        {

        }
        public CDot(float x, float y)
        {
            X = x;
            Y = y;
        }
        /// <summary>
        /// Copies position, page identity, force, timing, type, color, tilt and twist. The control
        /// points, deltaTime and fForce keep their default zero.
        /// </summary>
        public CDot(Dot dot)
        {
            X = dot.X;
            Y = dot.Y;
            Section = dot.Section;
            Owner = dot.Owner;
            Note = dot.Note;
            Page = dot.Page;
            Force = dot.Force;
            Timestamp = dot.Timestamp;
            DotType = dot.DotType;
            Color = dot.Color;
            TiltX = dot.TiltX;
            TiltY = dot.TiltY;
            Twist = dot.Twist;
        }

        public void setxy(CDot dot)
        {
            X = dot.X;
            Y = dot.Y;
        }

        public void setIn(float x, float y)
        {
            cpInX = x;
            cpInY = y;
        }

        public void setIn(CDot p)
        {
            cpInX = p.X;
            cpInY = p.Y;
        }

        public void setOut(float x, float y)
        {
            cpOutX = x;
            cpOutY = y;
        }

        public void setOut(CDot p)
        {
            cpOutX = p.X;
            cpOutY = p.Y;
        }

        /// <summary>
        /// Straight-line distance between the two dots' X and Y. For example, (0,0) to (3,4) gives
        /// sqrt(9+16) = 5.
        /// </summary>
        public float getDistance(CDot p)
        {
            float x = p.X - X;
            float y = p.Y - Y;
            return (float)Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Measures between this dot's own in and out control points. X and Y are not used.
        /// </summary>
        public float getDistanceInOut()
        {
            float x = cpInX - cpOutX;
            float y = cpInY - cpOutY;
            return (float)Math.Sqrt(x * x + y * y);
        }
    }
}
