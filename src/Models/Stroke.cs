/*
 * Holds one pen stroke: its page address, its dots, up and down times, link fields and a cached
 * bounding box. GetRect recomputes the padded bounds from the dots. GetDotBlob packs each dot into
 * a fixed 17-byte record, using maxForce to scale pressure. GetControlPoint writes Bezier-style in
 * and out control points onto each dot, using its previous and next neighbours. Clear resets the
 * address, times, links, text and bounds, but leaves maxForce, color, penTipType, thickness and
 * dataPointer unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Agent.Models
{
    /// <summary>
    /// 스트로크 정보
    /// </summary>
    public class Stroke
    {
        public int section;
        public int owner;
        public int book;
        public int page;
        /// <summary>
        /// pageID is reset to an empty string by Clear.
        /// </summary>
        public string pageID; // PageDA 변환용...
        /// <summary>
        /// dots must be created before Clear runs, because Clear empties this list.
        /// </summary>
        public List<CDot> dots;
        public long downtime;
        public long uptime;
        /// <summary>
        /// l, t, r and b stay at zero until GetRect fills them. Each call to GetRect overwrites
        /// them.
        /// </summary>
        public float l, t, r, b;

        /// <summary>
        /// fingerInkml 파일의 경우 raw데이터를 보낼때 inkml 스트로크 1개로 만들기 때문에 현재까지 누적된 inkml 문자열을 가지고 있는다.
        /// </summary>
        public string inklink;

        /// <summary>
        /// 2010 으로 펜팁이 결정됨으로 size 는 ignore
        /// </summary>
        public int dotSize;

        /// <summary>
        /// maxForce is the divisor that turns a raw dot Force into a 0–1 value in GetDotBlob. It
        /// defaults to 1023.
        /// </summary>
        public int maxForce;

        /// <summary>
        /// 필압 color
        /// </summary>
        public int color;

        /// <summary>
        /// dots의 마지막 위치
        /// 
        /// 큰 파일의 경우 강제 break를 하는 서비스에 있어서 중간 sync처리 sync 다음 offset을 결정하기 위한 값...
        /// </summary>
        public int dataPointer;

        public int penTipType;
        public int strokeType;

        /// <summary>
        /// ott는 1ott 당 몇mm인가..
        /// </summary>
        public float thickness;

        public string linkType;

        public string linkUri;

        public long linkTime;

        /// <summary>
        /// This is the padding added on every side of the box in GetRect.
        /// </summary>
        private readonly float addSize = 0.5f;

        /// <summary>
        /// 스트로크 생성자
        /// </summary>
        public Stroke(int maxForce = 1023)
        {
            this.maxForce = maxForce;
            dots = new List<CDot>();
            // The constructor sets maxForce first and then calls Clear, which does not touch
            // maxForce, so the value passed in is kept.
            Clear();
        }

        /// <summary>
        /// 스트로크 데이터 초기화
        /// </summary>
        public void Clear()
        {
            dots.Clear();

            inklink = "";
            section = 0;
            owner = 0;
            book = 0;
            page = 0;
            pageID = "";
            downtime = 0;
            uptime = 0;
            dotSize = 0;

            linkType = "";
            linkUri = "";
            linkTime = 0;

            l = t = r = b = 0f;
        }

        /// <summary>
        /// border
        /// </summary>
        /// <returns></returns>
        public RectangleF GetRect()
        {
            // These are seed values that the first dot replaces, as long as its X and Y fall
            // between 0 and 1000.
            l = 1000; r = 0; t = 1000; b = 0;
            for (int i = 0; i < dots.Count; i++)
            {
                float x = dots[i].X;
                float y = dots[i].Y;
                if (l > x)
                {
                    l = x;
                }

                if (r < x)
                {
                    r = x;
                }

                if (t > y)
                {
                    t = y;
                }

                if (b < y)
                {
                    b = y;
                }
            }

            // For dots at (10, 20) and (15, 12), the bounds 10, 15, 12 and 20 become 9.5, 15.5,
            // 11.5 and 20.5, which gives a rectangle at (9.5, 11.5) of size 6 × 9.
            l -= addSize;
            r += addSize;
            t -= addSize;
            b += addSize;

            return new RectangleF(l, t, r - l, b - t);
        }

        /// <summary>
        /// 스트로크 DOT 전체 리스트 겟
        /// </summary>
        /// <returns></returns>
        public List<CDot> GetDotList()
        {
            // This returns the stroke's own list rather than a copy, so callers that change it
            // change the stroke.
            return dots;
        }

        /// <summary>
        /// 스트로크 Blob Byte[]
        /// </summary>
        /// <returns></returns>
        public byte[] GetDotBlob()
        {
            // GetDotBlob also sets the dotSize field to 17 as a side effect. The buffer holds one
            // 17-byte record per dot.
            dotSize = 17;
            byte[] blobs = new byte[dotSize * dots.Count];
            long prevtime = 0;
            // Stroke Data Upload Format. BYTE STREAM
            // 2 BYTE   :   delta TIME         :   short
            // 4 BYTE   :   force              :   float(0~1)
            // 4 BYTE   :   X-POS              : 	float
            // 4 BYTE   :   Y-POS              :   float
            // 1 BYTE   :   Tilt X             :   byte
            // 1 BYTE   :   Tilt Y             :   byte
            // 1 BYTE   :   Twist              :   byte
            // TOTAL	:	17 BYTE
            for (int i = 0; i < dots.Count; i++)
            {
                // Time is stored as the gap from the previous dot, cast to short. The first dot
                // always stores 0.
                short deltaTime = (i == 0) ? (short)0 : (short)(dots[i].Timestamp - prevtime);
                // Force is scaled against maxForce and capped just below 1. With maxForce 1023, a
                // force of 512 gives about 0.50, and a force of 1023 gives 1.0, which is stored as
                // 0.99.
                float force = (float)(dots[i].Force) / (float)maxForce;
                if (force >= 1f)
                    force = 0.99f;
                float xDot = dots[i].X;
                float yDot = dots[i].Y;
                byte tiltX = (byte)dots[i].TiltX;
                byte tiltY = (byte)dots[i].TiltY;
                byte twist = (byte)dots[i].Twist;

                // The record offsets are time 0–1, force 2–5, X 6–9, Y 10–13 and tilt and twist
                // 14–16. For example, dot 2 starts at byte 34. BitConverter writes the numbers in
                // the machine's byte order.
                BitConverter.GetBytes(deltaTime).CopyTo(blobs, i * dotSize + 0);
                BitConverter.GetBytes(force).CopyTo(blobs, i * dotSize + 2);
                BitConverter.GetBytes(xDot).CopyTo(blobs, i * dotSize + 6);
                BitConverter.GetBytes(yDot).CopyTo(blobs, i * dotSize + 10);
                blobs[i * dotSize + 14] = tiltX;
                blobs[i * dotSize + 15] = tiltY;
                blobs[i * dotSize + 16] = twist;
                // prevtime is updated after the record is written, so the next dot's delta is
                // measured from this one.
                prevtime = dots[i].Timestamp;
            }
            return blobs;
        }

        /// <summary>
        /// Get In/Out Value
        /// </summary>
        /// <param name="closePath"></param>
        public void GetControlPoint(bool closePath = false)
        {
            // pre, cur and next are scratch dots reused for every index. Only their positions are
            // copied in, and the results are written back onto d.
            CDot pre = new CDot();
            CDot cur = new CDot();
            CDot next = new CDot();

            for (int i = 0; i < dots.Count; i++)
            {
                CDot d = dots[i];
                cur.setxy(d);

                // Without closePath, the first dot uses itself as its previous point. With
                // closePath, it wraps around to the last dot.
                if (i == 0)
                {
                    if (closePath)
                        pre.setxy(dots[dots.Count - 1]);
                    else
                        pre.setxy(cur);
                }
                else
                {
                    pre.setxy(dots[i - 1]);
                }

                // In the same way, the last dot uses itself or the first dot as its next point.
                if (i == dots.Count - 1)
                {
                    if (closePath)
                        next.setxy(dots[0]);
                    else
                        next.setxy(cur);
                }
                else
                    next.setxy(dots[i + 1]);

                float a = pre.getDistance(cur);
                float c = cur.getDistance(next);
                // sa and sc are the square roots of the two segment lengths, so fa equals a and fc
                // equals c.
                float sa = (float)Math.Pow(a, 0.5);
                float fa = sa * sa;
                float sc = (float)Math.Pow(c, 0.5);
                float fc = sc * sc;

                float inx, outx, iny, outy;
                float val;

                // The in point is computed for every dot except the first of an open path. The
                // first dot of an open path gets its own position.
                if ((i != 0) | closePath)
                {
                    float sum1 = 2 * fc + 3 * sc * sa + fa;
                    val = 3 * sc * (sc + sa);

                    // val is zero when the outgoing segment has zero length, and then the dot's
                    // own position is used to avoid dividing by zero.
                    if (val != 0)
                    {
                        // The in point is a weighted mix of the previous, current and next
                        // positions. Each weight comes from the segment lengths, so the longer
                        // side pulls harder.
                        inx = (fc * pre.X + sum1 * cur.X - fa * next.X) / val;
                        iny = (fc * pre.Y + sum1 * cur.Y - fa * next.Y) / val;
                        d.setIn(inx, iny);
                    }
                    else
                    {
                        d.setIn(cur);
                    }
                }
                else
                {
                    d.setIn(cur);
                }

                // The out point mirrors the in point, with the roles of the two segments swapped.
                // The last dot of an open path gets its own position.
                if ((i != dots.Count - 1) | closePath)
                {
                    float sum2 = 2 * fa + 3 * sa * sc + fc;
                    val = 3 * sa * (sa + sc);
                    if (val != 0)
                    {
                        outx = (fa * next.X + sum2 * cur.X - fc * pre.X) / val;
                        outy = (fa * next.Y + sum2 * cur.Y - fc * pre.Y) / val;
                        d.setOut(outx, outy);
                    }
                    else
                    {
                        d.setOut(cur);
                    }
                }
                else
                {
                    d.setOut(cur);
                }
            }
        }
    }
}
