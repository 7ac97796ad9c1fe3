/*
 * Copies a set of pen strokes to the Windows clipboard in three formats at once: PNG, SVG and a
 * device-dependent bitmap. The public MakeClipboard checks the login state and the request JSON,
 * then passes the whole JSON text to the private overload. That overload gets the scaled stroke
 * bounds from GetClipRect, draws the strokes into an SVG with Render, and decodes a base64 image
 * supplied by the caller for the two raster formats. One shared instance holds the window handle
 * that opens the clipboard, so SetHwnd must be called before any copy can succeed.
 */
using Agent.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Text;

namespace Agent
{
    public class ClipboardController
    {
        static public ClipboardController Instance { get; private set; }

        /// <summary>
        /// The static constructor creates the one instance before the class is first used; because
        /// the instance constructor is private, Instance is the only way to reach it.
        /// </summary>
        static ClipboardController()
        {
            Instance = new ClipboardController();
        }

        /// <summary>
        /// Standard Win32 clipboard format numbers. Only CF_BITMAP is used here; the PNG and SVG
        /// formats are registered by name at copy time.
        /// </summary>
        public static uint CF_TEXT = 1;
        public static uint CF_BITMAP = 2;
        public static uint CF_METAFILEPICT = 3;
        public static uint CF_TEXT_UNI = 13;
        public static uint CF_ENHMETAFILE = 14;

        [DllImport("user32.dll")]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        private static extern bool EmptyClipboard();

        [DllImport("user32.dll")]
        private static extern uint RegisterClipboardFormat(string lpszFormatName);

        [DllImport("user32.dll")]
        private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

        [DllImport("user32.dll")]
        private static extern bool CloseClipboard();

        [DllImport("gdi32.dll")]
        private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteEnhMetaFile(IntPtr hemf);

        /// <summary>
        /// svgScale multiplies every dot coordinate in both GetClipRect and Render, so the clip
        /// rectangle and the drawn points share one coordinate space. The two line scales are
        /// passed to SVG.StartStroke, and the larger one is used for stroke types 1 and 2.
        /// </summary>
        private float svgScale = 20;
        private float svgLineScale = 11;
        private float svgLineScaleHighLight = 16;

        /// <summary>
        /// Raster-operation codes passed to BitBlt; only SRCCOPY is used, to copy the prepared
        /// image unchanged into the clipboard bitmap.
        /// </summary>
        public enum TernaryRasterOperations : uint
        {
            /// <summary>dest = source</summary>
            SRCCOPY = 0x00CC0020,
            /// <summary>dest = source OR dest</summary>
            SRCPAINT = 0x00EE0086,
            /// <summary>dest = source AND dest</summary>
            SRCAND = 0x008800C6,
            /// <summary>dest = source XOR dest</summary>
            SRCINVERT = 0x00660046,
            /// <summary>dest = source AND (NOT dest)</summary>
            SRCERASE = 0x00440328,
            /// <summary>dest = (NOT source)</summary>
            NOTSRCCOPY = 0x00330008,
            /// <summary>dest = (NOT src) AND (NOT dest)</summary>
            NOTSRCERASE = 0x001100A6,
            /// <summary>dest = (source AND pattern)</summary>
            MERGECOPY = 0x00C000CA,
            /// <summary>dest = (NOT source) OR dest</summary>
            MERGEPAINT = 0x00BB0226,
            /// <summary>dest = pattern</summary>
            PATCOPY = 0x00F00021,
            /// <summary>dest = DPSnoo</summary>
            PATPAINT = 0x00FB0A09,
            /// <summary>dest = pattern XOR dest</summary>
            PATINVERT = 0x005A0049,
            /// <summary>dest = (NOT dest)</summary>
            DSTINVERT = 0x00550009,
            /// <summary>dest = BLACK</summary>
            BLACKNESS = 0x00000042,
            /// <summary>dest = WHITE</summary>
            WHITENESS = 0x00FF0062,
            /// <summary>
            /// Capture window as seen on screen.  This includes layered windows 
            /// such as WPF windows with AllowsTransparency="true"
            /// </summary>
            CAPTUREBLT = 0x40000000
        }

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hObject,
            int nXDest, int nYDest, int nWidth, int nHeight,
            IntPtr hObjSource, int nXSrc, int nYSrc,
            TernaryRasterOperations dwRop);


        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleBitmap([In] IntPtr hdc,
            int nWidth, int nHeight);

        /// <summary>
        /// Window that opens the clipboard and supplies the device context for the bitmap. It stays
        /// zero until SetHwnd is called, and the private MakeClipboard refuses to run while it is
        /// zero.
        /// </summary>
        private IntPtr hWnd = IntPtr.Zero;

        private ClipboardController()
        {
        }

        public void SetHwnd(IntPtr hWnd)
        {
            this.hWnd = hWnd;
        }

        /// <summary>
        /// Returns a JSON reply that echoes cmd and adds a boolean result and a message. It
        /// requires a logged-in user and the four keys checked below, and backgroundRect must hold
        /// at least four numbers, read as x, y, width and height. Any exception, such as a short
        /// backgroundRect array, becomes an internal error reply instead of propagating.
        /// </summary>
        public JObject MakeClipboard(string cmd, JObject jsonClipData)
        {
            JObject resultObj = new JObject
            {
                { "cmd", cmd }
            };

            // [200005] ND-P500: 로그인 여부 체크 
            if (!MainFrm.GetInstance().isLogin)
            {
                resultObj.Add("result", false);
                resultObj.Add("message", "not logged on");
                return resultObj;
            }

            // make success to clipboard
            try
            {
                if (jsonClipData.ContainsKey("transparentBgWithStrokes")
                    && jsonClipData.ContainsKey("backgroundRect")
                    && jsonClipData.ContainsKey("ndpPageData")
                    && jsonClipData.ContainsKey("backgroundImageWithStrokes"))
                {
                    var backgroundRect = (JArray)jsonClipData["backgroundRect"];
                    var transparentBgWithStrokes = (string)jsonClipData["transparentBgWithStrokes"];
                    var backgroundImageWithStrokes = (string)jsonClipData["backgroundImageWithStrokes"];
                    RectangleF rectF = new RectangleF((float)backgroundRect[0], (float)backgroundRect[1], (float)backgroundRect[2], (float)backgroundRect[3]);
                    // The whole request text is passed on, not just the strokes, because
                    // GetClipRect and Render each parse it again and read ndpPageData from the top
                    // level.
                    if (!MakeClipboard(jsonClipData.ToString(), rectF, transparentBgWithStrokes, backgroundImageWithStrokes))
                    {
                        resultObj.Add("result", false);
                        resultObj.Add("message", "cannot make clipboard");
                        return resultObj;
                    }
                }
                else
                {
                    resultObj.Add("result", false);
                    resultObj.Add("message", "some properties are missing");
                    return resultObj;
                }
            }
            catch (Exception ex)
            {
                resultObj.Add("result", false);
                resultObj.Add("message", "internal error: "+ex.Message);
                return resultObj;
            }
            resultObj.Add("result", true);
            resultObj.Add("message", "success");
            return resultObj;
        }

        /// <summary>
        /// strokeImage is the base64 image used for both raster formats. The SVG is built first,
        /// and a Render failure only drops the SVG format without failing the copy. The image is
        /// decoded before the clipboard is opened, so a decoding error never leaves the clipboard
        /// open; once it is open, the finally block closes it on every path. SetClipboardData
        /// results are not checked, so true means the clipboard was opened and emptied and no
        /// exception was thrown.
        /// </summary>
        private bool MakeClipboard(string jsonStroke, RectangleF rectF, string strokeImage, string base64BGWithStrokes)
        {
            if (hWnd == IntPtr.Zero)
            {
                Console.WriteLine("MakeClipboard: hWnd is IntPtr.Zero");
                return false;
            }
            bool isClipboardOpen = false;
            try
            {
                bool isMakeSVG;
                // The rectangle is already multiplied by svgScale, the same scale Render applies
                // to each dot, so its size becomes the SVG canvas size.
                var clipRect = GetClipRect(jsonStroke, svgScale);

                SVG g1 = new SVG(clipRect.Width, clipRect.Height);
                // transparent background and stroke
                isMakeSVG = Render(g1, jsonStroke, clipRect, svgScale);
                if (!isMakeSVG)
                {
                    Console.WriteLine("MakeClipboard: Render() failed.");
                }

                String svgString = g1.Generate();

                // embed image with stroke
                byte[] bytes = Convert.FromBase64String(strokeImage);
                using var memStream = new MemoryStream(bytes);
                using Bitmap source = new Bitmap(memStream);
                using Bitmap bmp = (Bitmap)source.Clone();

                // image =>
                using Bitmap h = new Bitmap(bmp);
                Graphics hBG = Graphics.FromImage(h);
                hBG.FillRectangle(Brushes.White, 0, 0, h.Width, h.Height);
                hBG.DrawImageUnscaled(bmp, 0, 0, h.Width, h.Height);
                hBG.Dispose();

                isClipboardOpen = OpenClipboard(hWnd);
                // EmptyClipboard must succeed after opening so that this window owns the
                // clipboard; every SetClipboardData call below has to happen inside this open and
                // close pair.
                if (isClipboardOpen && EmptyClipboard())
                {
                    if (strokeImage != string.Empty)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            bmp.Save(ms, ImageFormat.Png);
                            byte[] imageData = ms.ToArray();

                            IntPtr pData = Marshal.AllocHGlobal(imageData.Length);
                            Marshal.Copy(imageData, 0, pData, imageData.Length);

                            // RegisterClipboardFormat returns the same id for the same name on
                            // every call, so any reader that asks for the "PNG" format by name
                            // gets these encoded bytes.
                            uint burRegPNG = RegisterClipboardFormat("PNG");
                            SetClipboardData(burRegPNG, pData);
                        }
                    }

                    if (isMakeSVG)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(svgString);
                        IntPtr pData = Marshal.AllocHGlobal(data.Length);
                        Marshal.Copy(data, 0, pData, data.Length);

                        uint burReg = RegisterClipboardFormat("image/svg+xml");
                        SetClipboardData(burReg, pData);
                    }

                    // Builds a bitmap compatible with the window's screen DC. h's GDI bitmap is
                    // selected into a DC, and BitBlt copies it with SRCCOPY into a new compatible
                    // bitmap, whose handle is then placed on the clipboard as CF_BITMAP.
                    using (Graphics gfx = Graphics.FromHwnd(hWnd))
                    {
                        IntPtr windowHDC = gfx.GetHdc();
                        IntPtr hMemDC = CreateCompatibleDC(windowHDC);
                        IntPtr picDC = CreateCompatibleBitmap(windowHDC, h.Width, h.Height);
                        SelectObject(hMemDC, picDC);
                        Graphics gpic = Graphics.FromImage(h);
                        IntPtr pichDCScr = gpic.GetHdc();
                        IntPtr PICHBitmapScr = h.GetHbitmap();
                        SelectObject(pichDCScr, PICHBitmapScr);
                        BitBlt(hMemDC, 0, 0, h.Width, h.Height, pichDCScr, 0, 0,
                        ClipboardController.TernaryRasterOperations.SRCCOPY);
                        // picDC holds a bitmap handle despite its name. After SetClipboardData
                        // succeeds, the system owns it, which is why only the temporary HBITMAP
                        // and the memory DC are deleted below.
                        SetClipboardData(CF_BITMAP, picDC);
                        gpic.ReleaseHdc(pichDCScr);
                        gfx.ReleaseHdc(windowHDC);
                        gpic.Dispose();
                        DeleteObject(PICHBitmapScr);
                        DeleteDC(hMemDC);
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("MakeClipboard: Render() failed. : {0}", e.Message);
                return false;
            }
            finally
            {
                if (isClipboardOpen)
                    CloseClipboard();
            }

            return true;
        }

        /// <summary>
        /// Returns the bounding box of every dot in ndpPageData.strokes, padded by one unit on each
        /// side and then multiplied by scale. Each stroke's base64 dots field holds dotCount
        /// fixed-size records. The record size comes from the integer quotient of byte length by
        /// dotCount: 17 means x and y floats at offsets 6 and 10, and anything else means 16-byte
        /// records with x and y at 5 and 9. Strokes with dotCount 0 are skipped.
        /// </summary>
        private RectangleF GetClipRect(string jsonStrokes, float scale = 1)
        {
            // Minimums start at 99999 and maximums at 0. With no dots at all, the rectangle starts
            // near 99998 times scale and has a negative width, and negative coordinates never
            // lower the maximums.
            float minX = 99999;
            float minY = 99999;
            float maxX = 0;
            float maxY = 0;
            var jsonObj = JObject.Parse(jsonStrokes);
            var ndpPageData = (JObject)jsonObj["ndpPageData"];
            var strokes = (JArray)ndpPageData["strokes"];
            foreach (JObject stroke in strokes)
            {
                int nDots = (int)stroke["dotCount"];
                if (nDots == 0)
                    continue;

                var strDots = (string)stroke["dots"];

                // Convert Base64 to byte array
                byte[] bytes = System.Convert.FromBase64String(strDots);

                // Example: 3 dots in 51 bytes give 51 / 3 = 17, the 17-byte layout; 48 bytes give
                // 16.
                if (bytes.Length / nDots == 17)
                {
                    for (int i = 0; i < nDots; i++)
                    {
                        float x = BitConverter.ToSingle(bytes, i * 17 + 6);
                        float y = BitConverter.ToSingle(bytes, i * 17 + 10);

                        minX = minX > x ? x : minX;
                        minY = minY > y ? y : minY;
                        maxX = maxX < x ? x : maxX;
                        maxY = maxY < y ? y : maxY;
                    }
                }
                else
                {
                    for (int i = 0; i < nDots; i++)
                    {
                        float x = BitConverter.ToSingle(bytes, i * 16 + 5);
                        float y = BitConverter.ToSingle(bytes, i * 16 + 9);

                        minX = minX > x ? x : minX;
                        minY = minY > y ? y : minY;
                        maxX = maxX < x ? x : maxX;
                        maxY = maxY < y ? y : maxY;
                    }
                }
            }
            // Worked example with scale 20: x ranging from 10 to 30 gives minX (10 - 1) * 20 = 180
            // and maxX (30 + 1) * 20 = 620, so the width is 440.
            minX = (minX - 1) * scale;
            minY = (minY - 1) * scale;
            maxX = (maxX + 1) * scale;
            maxY = (maxY + 1) * scale;
            RectangleF rect = new RectangleF(minX, minY, maxX - minX, maxY - minY);
            return rect;
        }

        /// <summary>
        /// Parses the request again into Stroke objects, then draws each one into g1 as an SVG path
        /// in the coordinate frame of rectF. It reads the same two dot layouts as GetClipRect and
        /// copies the page identifiers from ndpPageData onto every dot. Any exception stops drawing
        /// and returns false, so strokes already emitted stay in g1.
        /// </summary>
        private bool Render(SVG g1, string jsonStrokes, RectangleF rectF, float scale = 1)
        {
            List<Stroke> strokes = new List<Stroke>();
            try
            {
                var jsonObj = JObject.Parse(jsonStrokes);
                var ndpPageData = (JObject)jsonObj["ndpPageData"];
                int section = (int)ndpPageData["section"];
                int owner = (int)ndpPageData["owner"];
                int bookCode = (int)ndpPageData["bookCode"];
                int pageNumber = (int)ndpPageData["pageNumber"];
                var ndpStrokes = (JArray)ndpPageData["strokes"];
                foreach (JObject jsonStroke in ndpStrokes)
                {
                    Stroke stroke = new Stroke(1023);
                    long startTime = (long)jsonStroke["startTime"];
                    int nDots = (int)jsonStroke["dotCount"];
                    if (nDots == 0)
                        continue;
                    var strDots = (string)jsonStroke["dots"];
                    // Convert Base64 to byte array
                    byte[] bytes = Convert.FromBase64String(strDots);

                    long color = (long)jsonStroke["color"];
                    int penTipType = (int)jsonStroke["penTipType"];
                    int strokeType = (int)jsonStroke["strokeType"];
                    float thickness = (float)jsonStroke["thickness"];

                    // The colour arrives as a long and is narrowed to int, which Color.FromArgb
                    // later reads as packed ARGB.
                    stroke.color = (int)color;
                    stroke.penTipType = penTipType;
                    stroke.strokeType = strokeType;
                    stroke.thickness = thickness;

                    // 17-byte record: a signed 16-bit time offset at 0, x and y floats at 6 and
                    // 10, then tilt X, tilt Y and twist in the last three bytes.
                    if (bytes.Length / nDots == 17)
                    {
                        for (int i = 0; i < nDots; i++)
                        {
                            CDot dot = new CDot
                            {
                                Section = section,
                                Owner = owner,
                                Note = bookCode,
                                Page = pageNumber,
                                Timestamp = startTime + BitConverter.ToInt16(bytes, i * 17 + 0),
                            };
                            float x = BitConverter.ToSingle(bytes, i * 17 + 6);
                            float y = BitConverter.ToSingle(bytes, i * 17 + 10);
                            dot.X = x;
                            dot.Y = y;
                            dot.TiltX = bytes[i * 17 + 14];
                            dot.TiltY = bytes[i * 17 + 15];
                            dot.Twist = bytes[i * 17 + 16];
                            stroke.dots.Add(dot);
                        }
                    }
                    else
                    {
                        // 16-byte record: the time offset is read as an unsigned 16-bit char at 0,
                        // x and y at 5 and 9, and tilt and twist at 13 to 15.
                        for (int i = 0; i < nDots; i++)
                        {
                            CDot dot = new CDot
                            {
                                Section = section,
                                Owner = owner,
                                Note = bookCode,
                                Page = pageNumber,
                                Timestamp = startTime + BitConverter.ToChar(bytes, i * 16 + 0),
                            };

                            float x = BitConverter.ToSingle(bytes, i * 16 + 5);
                            float y = BitConverter.ToSingle(bytes, i * 16 + 9);
                            dot.X = x;
                            dot.Y = y;
                            dot.TiltX = bytes[i * 16 + 13];
                            dot.TiltY = bytes[i * 16 + 14];
                            dot.Twist = bytes[i * 16 + 15];
                            stroke.dots.Add(dot);
                        }
                    }
                    strokes.Add(stroke);
                }

                foreach (var stroke in strokes)
                {
                    NeoStroke ns = new NeoStroke();
                    foreach (var dot in stroke.dots)
                    {
                        // Scaling each point and then subtracting the clip rectangle's origin maps
                        // the box's top-left corner to 0,0. For example, a dot at x 10 with scale
                        // 20 and rectF.X 180 lands at 20.
                        NeoPoint np = new NeoPoint
                        {
                            x = dot.X * scale - rectF.X,
                            y = dot.Y * scale - rectF.Y
                        };
                        ns.Add(np);
                    }
                    ns.preprocessPoints(NeoStroke.CurveType.Catmullrom);
                    float lineScale = this.svgLineScale;
                    if (stroke.strokeType == 1 || stroke.strokeType == 2)
                        lineScale = this.svgLineScaleHighLight;

                    // Two points draw a straight segment and a single point draws nothing.
                    // Otherwise each pair i, i+1 becomes a cubic curve that uses the outgoing
                    // control point of i and the incoming control point of i+1, read after the
                    // Catmull-Rom preprocessing.
                    if (ns.Count == 2)
                    {
                        g1.StartStroke(Color.FromArgb(stroke.color), stroke.thickness, lineScale, true, false);
                        g1.MoveTo(ns[0].x, ns[0].y);
                        g1.LineTo(ns[1].x, ns[1].y);
                        g1.EndStroke();
                    }
                    else if (ns.Count != 1)
                    {
                        g1.StartStroke(Color.FromArgb(stroke.color), stroke.thickness, lineScale, true, false);
                        g1.MoveTo(ns[0].x, ns[0].y);
                        for (int i = 0; i < ns.Count - 1; ++i)
                            g1.CurveTo(ns[i].cpOutX, ns[i].cpOutY, ns[i + 1].cpInX, ns[i + 1].cpInY, ns[i + 1].x, ns[i + 1].y);
                        g1.EndStroke();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Render: " + e.Message);
                return false;
            }

            return true;
        }
    }
}
