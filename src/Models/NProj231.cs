/*
 * Holds one nproj 2.3.1 project (book, pages and symbols) and checks whether a written stroke hits
 * a symbol region. CheckSymbol first requires the stroke's section, owner and book to match Book.
 * It then walks the symbols held by Settings.Instance.nProj231 on the stroke's page and tests each
 * scaled dot against the symbol's area. The first symbol hit supplies a Param string. A Param that
 * passes Util.IsHTTPsUri is opened as a URL, and any other Param is matched as a lower-cased
 * action name and replayed as simulated keyboard or mouse input through SimulateInput.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Windows.Forms;
using Newtonsoft.Json;
using BrareNor.Model;
using MelroVexCloud.Utils;

namespace Agent.Models
{
    /// <summary>
    /// nproj 2.3.1 클래스
    /// </summary>
    public class NProj231 : INProj
    {
        #region member value
        /// <summary>
        /// nproj 버전
        /// </summary>
        public string Version => Book.NProjVer;

        /// <summary>
        /// 스크랩북
        /// </summary>
        public IBook Book { get; set; }
        
        /// <summary>
        /// 페이지들
        /// </summary>
        public List<IPage> Pages { get; set; }
        
        /// <summary>
        /// 심볼들
        /// </summary>
        public List<ISymbol> Symbols { get; set; }

        /// <summary>
        /// Returns true as soon as one symbol contains any dot of the stroke, even when its Param
        /// names no known action. It returns false when the stroke is on another book, when no
        /// symbol is hit, or when an exception is thrown.
        /// </summary>
        public bool CheckSymbol(Stroke stroke)
        {
            // This is a cheap filter applied before any geometry. A stroke counts only if section,
            // owner and book all equal the values held by Book.
            if (stroke.section != Book.Section || stroke.owner != Book.Owner || stroke.book != Book.Note)
            {
                return false;
            }

            // Any exception raised by the lookup or by the input simulation is caught below and
            // written to the console, and the method then returns false.
            try
            {
                // These two locals are shared across the symbol loop. Once isSymboled is set, the
                // same outer iteration acts on param and returns.
                bool isSymboled = false;
                string param = "";

                // The symbols come from the Settings singleton's project, not from this instance's
                // Symbols list.
                foreach (ISymbol symbol in Settings.Instance.nProj231.Symbols)
                {
                    var s = symbol as Symbol;

                    // Only symbols on the same page number as the stroke are hit-tested. Symbols
                    // on other pages are skipped without looking at the dots.
                    if (s.Page == stroke.page)
                    {
                        foreach (var d in stroke.GetDotList())
                        {
                            // Dot coordinates are multiplied by 6.72 on both axes so they are in
                            // the same units as the symbol bounds. For example, a dot at (10, 20)
                            // is tested as (67.2, 134.4).
                            PointF point = new PointF(d.X * 6.72f, d.Y * 6.72f);
                            // Contains is passed zero width and height, so it tests a single
                            // point.
                            if (s.Contains(point.X, point.Y, 0, 0))
                            {
                                param = s.Param;
                                isSymboled = true;
                                // This break leaves only the dot loop. The hit check below then
                                // ends the whole method, so the first symbol in list order that is
                                // hit wins.
                                break;
                            }
                        }
                    }

                    if (isSymboled)
                    {
                        // A param that passes Util.IsHTTPsUri is opened by Util.ShowURL.
                        // Anything else is treated as an action name.
                        if (Util.IsHTTPsUri(param))
                            Util.ShowURL(param);
                        else
                        {
                            // The match ignores case: "ESC" and "esc" both reach the esc case.
                            // Each call's flag pattern lines up with the text logged beside it.
                            // "ctrl ..." actions set the second flag, "window ..." actions set the
                            // fifth, and "window shift s" sets both the first and the fifth.
                            switch (param.ToLower())
                            {
                                case "esc":
                                    Console.WriteLine("Key : esc");
                                    SimulateInput.InputKey(SimulateInput.VK.ESCAPE, false, false, false, false);
                                    break;
                                // The right click is sent at the current cursor position, read at
                                // this moment, so the pointer does not move.
                                case "right_click":
                                    Console.WriteLine("Mouse : right click");
                                    var currernt_point = Cursor.Position;
                                    SimulateInput.InputMouse(currernt_point.X, currernt_point.Y, false, true, false);
                                    break;
                                // window_moveleft and the plain left action send the same LEFT
                                // key. They differ only in the fifth flag.
                                case "window_moveleft":
                                    Console.WriteLine("Key : window left");
                                    SimulateInput.InputKey(SimulateInput.VK.LEFT, false, false, false, true);
                                    break;
                                case "window_moveright":
                                    Console.WriteLine("Key : window right");
                                    SimulateInput.InputKey(SimulateInput.VK.RIGHT, false, false, false, true);
                                    break;
                                case "window_switch":
                                    Console.WriteLine("Key : window tab");
                                    SimulateInput.InputKey(SimulateInput.VK.TAB, false, false, false, true);
                                    break;
                                // The zoom cases pass only three arguments, so any further
                                // parameters of InputKey keep their defaults.
                                case "window_zoomin":
                                    Console.WriteLine("Key : window +");
                                    SimulateInput.InputKey(SimulateInput.VK.ADD, false, true);
                                    break;
                                case "window_zoomout":
                                    Console.WriteLine("Key : window -");
                                    SimulateInput.InputKey(SimulateInput.VK.SUBTRACT, false, true);
                                    break;
                                case "copy":
                                    Console.WriteLine("Key : ctrl c");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_C, false, true);
                                    break;
                                case "paste":
                                    Console.WriteLine("Key : ctrl v");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_V, false, true);
                                    break;
                                // This case sends KEY_V like paste does, but with the fifth flag
                                // instead of the second, as the "window v" log text shows.
                                case "clipboard":
                                    Console.WriteLine("Key : window v");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_V, false, false, false, true);
                                    break;
                                case "capture":
                                    Console.WriteLine("Key : window shift s");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_S, true, false, false, true);
                                    break;
                                // undo_pc uses KEY_Z with the second flag set, which differs from
                                // strokesize_1 below. That case sends KEY_Z with no flags and also
                                // passes a scan code.
                                case "undo_pc":
                                    Console.WriteLine("Key : ctrl z");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_Z, false, true);
                                    break;
                                case "redo_pc":
                                    Console.WriteLine("Key : ctrl y");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_Y, false, true);
                                    break;
                                case "delete":
                                    Console.WriteLine("Key : delete");
                                    SimulateInput.InputKey(SimulateInput.VK.DELETE, false, false, false, false);
                                    break;
                                case "pgup":
                                    Console.WriteLine("Key : page up");
                                    SimulateInput.InputKey(SimulateInput.VK.PRIOR, false, false, false, false);
                                    break;
                                case "up":
                                    Console.WriteLine("Key : ↑");
                                    SimulateInput.InputKey(SimulateInput.VK.UP, false, false, false, false);
                                    break;
                                case "pgdn":
                                    Console.WriteLine("Key : page down");
                                    SimulateInput.InputKey(SimulateInput.VK.NEXT, false, false, false, false);
                                    break;
                                case "left":
                                    Console.WriteLine("Key : ←");
                                    SimulateInput.InputKey(SimulateInput.VK.LEFT, false, false, false, false);
                                    break;
                                case "right":
                                    Console.WriteLine("Key : →");
                                    SimulateInput.InputKey(SimulateInput.VK.RIGHT, false, false, false, false);
                                    break;
                                case "down":
                                    Console.WriteLine("Key : ↓");
                                    SimulateInput.InputKey(SimulateInput.VK.DOWN, false, false, false, false);
                                    break;
                                // From here on, the single-key actions pass an explicit SCANCODE
                                // along with the VK code, and all modifier flags are false.
                                case "erase_all":
                                    Console.WriteLine("Key : erase_all e");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_E, false, false, false, false, SimulateInput.SCANCODE.KEY_E);
                                    break;
                                case "pen":
                                    Console.WriteLine("Key : pen q");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_Q, false, false, false, false, SimulateInput.SCANCODE.KEY_Q);
                                    break;
                                case "highlighter":
                                    Console.WriteLine("Key : highlighter r");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_R, false, false, false, false, SimulateInput.SCANCODE.KEY_R);
                                    break;
                                case "strokesize_1":
                                    Console.WriteLine("Key : strokesize_1 z");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_Z, false, false, false, false, SimulateInput.SCANCODE.KEY_Z);
                                    break;
                                case "strokesize_2":
                                    Console.WriteLine("Key : strokesize_2 c");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_C, false, false, false, false, SimulateInput.SCANCODE.KEY_C);
                                    break;
                                case "strokesize_3":
                                    Console.WriteLine("Key : strokesize_3 b");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_B, false, false, false, false, SimulateInput.SCANCODE.KEY_B);
                                    break;
                                // The colour actions map to digit keys, as logged: red 0, yellow
                                // 8, green 7, lightblue 6, black 3 and white 1.
                                case "red":
                                    Console.WriteLine("Key : red 0");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_0, false, false, false, false, SimulateInput.SCANCODE.KEY_0);
                                    break;
                                case "yellow":
                                    Console.WriteLine("Key : yellow 8");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_8, false, false, false, false, SimulateInput.SCANCODE.KEY_8);
                                    break;
                                case "green":
                                    Console.WriteLine("Key : green 7");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_7, false, false, false, false, SimulateInput.SCANCODE.KEY_7);
                                    break;
                                case "lightblue":
                                    Console.WriteLine("Key : lightblue 6");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_6, false, false, false, false, SimulateInput.SCANCODE.KEY_6);
                                    break;
                                case "black":
                                    Console.WriteLine("Key : black 3");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_3, false, false, false, false, SimulateInput.SCANCODE.KEY_3);
                                    break;
                                case "white":
                                    Console.WriteLine("Key : white 1");
                                    SimulateInput.InputKey(SimulateInput.VK.KEY_1, false, false, false, false, SimulateInput.SCANCODE.KEY_1);
                                    break;
                                // An unknown action name does nothing here, but the method still
                                // returns true because a symbol was hit.
                                default:
                                    break;
                            }
                        }
                        // The return happens inside the symbol loop, so no later symbol is checked
                        // after a hit.
                        return true;
                    }
                }

            }
            catch (Exception e)
            {
                // Only the message is logged; the stack trace is dropped.
                Console.WriteLine(e.Message);
            }
            // This is reached both when no symbol matched and after a caught exception.
            return false;
        }
        #endregion
    }
}
