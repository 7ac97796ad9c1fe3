/*
 * Cleans up a pen stroke's point list in two passes and returns a new list, leaving the input list
 * untouched. The first pass slides over point triples and drops middle points that lie too close
 * to, or too nearly on, the line between their neighbours. It keeps the wider widthHalf when doing
 * so. The second pass measures the turn angle at each point, using getAngle, and trims a short
 * hooked piece at the start or end of the stroke that comes before or after a sharp corner.
 */
using System;
using System.Collections.Generic;

namespace Agent.Models
{
    /// <summary>
    /// 펜 이미지 처리기
    /// </summary>
    internal static class SimpleSmoothFilter
    {
        /// <summary>
        /// 스트로크 정리
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        public static List<NeoPoint> simplipy(List<NeoPoint> pts)
        {
            // The points are copied into a new list, so RemoveAt and GetRange below never change
            // the caller's list. The NeoPoint objects themselves may still be changed by copyFrom
            // and the widthHalf writes.
            List<NeoPoint> retPts = new List<NeoPoint>();
            retPts.AddRange(pts);

            Int32 ii = 0;

            // Each pass either advances ii or removes one point, so the loop always ends. After a
            // removal, the same ii is tested again against the next point.
            while (ii < retPts.Count - 2 && retPts.Count > 2)
            {
                float w;
                float tp = 0.0016666666666666667f;
                float tl = 0.00016666666666666666f;

                // The argument order matters. The outer points ii and ii+2 go in as p1 and p2, and
                // the middle point ii+1 goes in as p3.
                int res = isNear(retPts[ii], retPts[ii + 2], retPts[ii + 1], tp, tl);

                switch (res)
                {
                    case 0:
                        ii++;
                        break;
                    // In case 1 the middle point's data is moved onto point ii, which keeps the
                    // larger of the two widths, and then the middle point is removed.
                    case 1:
                        w = retPts[ii].widthHalf > retPts[ii + 1].widthHalf ? retPts[ii].widthHalf : retPts[ii + 1].widthHalf;
                        retPts[ii].copyFrom(retPts[ii + 1]);
                        retPts[ii].widthHalf = w;
                        retPts.RemoveAt(ii + 1);
                        break;
                    // In case 2 the middle point's data is moved onto point ii+2 instead, again
                    // keeping the larger width.
                    case 2:
                        w = retPts[ii + 1].widthHalf > retPts[ii + 2].widthHalf ? retPts[ii + 1].widthHalf : retPts[ii + 2].widthHalf;
                        retPts[ii + 2].copyFrom(retPts[ii + 1]);
                        retPts[ii + 2].widthHalf = w;
                        retPts.RemoveAt(ii + 1);
                        break;
                    // In case 3 both outer points keep their positions. Each outer point takes the
                    // larger of its own width and the middle point's width before the middle point
                    // is removed.
                    case 3:
                        retPts[ii].widthHalf = retPts[ii].widthHalf > retPts[ii + 1].widthHalf ? retPts[ii].widthHalf : retPts[ii + 1].widthHalf;
                        retPts[ii + 2].widthHalf = retPts[ii + 1].widthHalf > retPts[ii + 2].widthHalf ? retPts[ii + 1].widthHalf : retPts[ii + 2].widthHalf;
                        retPts.RemoveAt(ii + 1);
                        break;
                }
            }

            ////removeForeshortening
            double lp = 8.3333333333333337E-4;
            bool first = true;
            Int32 firstCnt = 0;
            Int32 angleIdx = 0;

            double sum = 0;
            double sumAngle = 0, secondSum = 0, angle = 0;

            for (ii = 0; ii < retPts.Count - 2; ii++)
            {
                // This is the turn angle at point ii+1, between 0 and 180 degrees. A straight run
                // gives 180, so a small value means a sharp corner.
                double ang = Math.Abs(getAngle(retPts[ii], retPts[ii + 1], retPts[ii + 2]));

                // secondSum keeps growing along the stroke after the latest sharp corner.
                secondSum += retPts[ii + 1].getDistance(retPts[ii + 2]);

                if (first)
                {
                    // sum is the path length from the stroke's start. It stops growing once a
                    // corner has been found far enough from the start.
                    sum += retPts[ii].getDistance(retPts[ii + 1]);
                }

                // A corner sharper than 100 degrees resets the tail measurement so that it starts
                // at this corner.
                if (ang < 100.0)
                {
                    angleIdx = ii + 1;
                    secondSum = retPts[ii + 1].getDistance(retPts[ii + 2]);
                    angle = ang;

                    // The length allowed before a corner grows as the corner gets sharper. For
                    // example, at 60 degrees the limit is (120/90) = 1.33 times lp, and at 90
                    // degrees it is 1.0 times lp.
                    if (sum >= ((180.0 - ang) / 90.0) * lp)
                    {
                        first = false;
                    }
                    else if (first)
                    {
                        // The start before this corner is shorter than the limit, so it is marked
                        // for trimming. Later corners within the limit move this mark forward.
                        firstCnt = ii + 1;
                        sumAngle = sum;
                    }
                }
            }

            if (firstCnt != 0 && sumAngle > 0 && firstCnt < retPts.Count)
            {
                // The points before the first kept corner are dropped, and angleIdx is shifted so
                // it still points at the same corner in the shortened list.
                retPts = retPts.GetRange(firstCnt, retPts.Count - firstCnt);
                angleIdx -= firstCnt;
            }

            // If the tail after the last sharp corner is shorter than the limit for that corner's
            // angle, the list is cut so that it ends at the corner.
            if (angleIdx != 0 && secondSum < ((180.0 - angle) / 90.0) * lp && angleIdx < retPts.Count)
            {
                retPts = retPts.GetRange(0, angleIdx + 1);
            }

            return retPts;
        }

        /// <summary>
        /// Get Is Near value
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="tp"></param>
        /// <param name="tl"></param>
        /// <returns></returns>
        private static int isNear(NeoPoint p1, NeoPoint p2, NeoPoint p3, float tp, float tl)
        {
            // dl is the distance between the two outer points, and dr and dt are each outer
            // point's distance to the middle point.
            float dl = p1.getDistance(p2);
            float dr = p1.getDistance(p3);
            float dt = p2.getDistance(p3);

            // This order sets the priority. Outer points that almost touch give case 2, a middle
            // point near p1 gives case 3, and a middle point near p2 gives case 2.
            if (dl < tp)
                return 2;
            if (dr < tp)
                return 3;
            if (dt < tp)
                return 2;

            // r is the projection of the middle point onto the line from p1 to p2, measured from
            // p1. A value below 0 means the point is behind p1, and a value above dl means it is
            // past p2.
            float r = ((p3.x - p1.x) * (p2.x - p1.x) + (p3.y - p1.y) * (p2.y - p1.y)) / dl;
            float tmpSum;

            if (r < 0)
            {
                tmpSum = p1.getDistance(p3);

                if (tmpSum < tp)
                    return 1;
            }
            else if (r > dl)
            {
                tmpSum = p2.getDistance(p3);

                if (tmpSum < tp)
                    return 2;
            }
            else
            {
                // s is the absolute cross product, twice the triangle's area, so s / dl is the
                // middle point's perpendicular distance from the line. For p1 = (0, 0), p2 =
                // (0.01, 0) and p3 = (0.005, 0.00005): s = 5e-7 and s / dl = 5e-5, which is under
                // tl/2 ≈ 8.3e-5, so the result is 3.
                float s = Math.Abs((p1.x - p3.x) * (p2.y - p3.y) - (p1.y - p3.y) * (p2.x - p3.x));
                tmpSum = s / dl;

                if (p1.getDistance(p3) < tl || p2.getDistance(p3) < tl || tmpSum < (tl / 2))
                    return 3;
            }
            return 0;
        }

        /// <summary>
        /// Get angle value
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        public static float getAngle(NeoPoint p1, NeoPoint p2, NeoPoint p3)
        {
            // The three side lengths are used in the law of cosines to find the angle at p2.
            double p1p3 = Math.Sqrt(Math.Pow((p1.x - p3.x), 2) + Math.Pow((p1.y - p3.y), 2));//p3-p1
            double p1p2 = Math.Sqrt(Math.Pow((p1.x - p2.x), 2) + Math.Pow((p1.y - p2.y), 2));//p1-p2
            double p2p3 = Math.Sqrt(Math.Pow((p2.x - p3.x), 2) + Math.Pow((p2.y - p3.y), 2));//p2-p3

            double rad2, angle;
            // For p1 = (1, 0), p2 = (0, 0) and p3 = (0, 1): a = (1 + 1 − 2) / 2 = 0, acos gives
            // π/2, and the result is 90 degrees.
            double a = (Math.Pow(p1p2, 2) + Math.Pow(p2p3, 2) - Math.Pow(p1p3, 2)) / (2 * p1p2 * p2p3);
            rad2 = Math.Acos(a); //rad
            // This line converts radians to degrees.
            angle = rad2 * 57.29577951308232; //angle

            return (float)angle;
        }
    }
}
