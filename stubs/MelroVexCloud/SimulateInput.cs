// Stand-in for the OS input injection helper (MelroVexCloud.Utils, outside code) that plate
// symbols use to press keys and click. It prints what it is asked to do.
using System;
using System.Collections.Generic;

namespace MelroVexCloud.Utils
{
    public static class SimulateInput
    {
        /// <summary>Windows virtual-key codes of the keys NProj231 presses.</summary>
        public enum VK : ushort
        {
            TAB = 0x09,
            ESCAPE = 0x1B,
            PRIOR = 0x21,
            NEXT = 0x22,
            LEFT = 0x25,
            UP = 0x26,
            RIGHT = 0x27,
            DOWN = 0x28,
            DELETE = 0x2E,
            KEY_0 = 0x30,
            KEY_1 = 0x31,
            KEY_3 = 0x33,
            KEY_6 = 0x36,
            KEY_7 = 0x37,
            KEY_8 = 0x38,
            KEY_B = 0x42,
            KEY_C = 0x43,
            KEY_E = 0x45,
            KEY_Q = 0x51,
            KEY_R = 0x52,
            KEY_S = 0x53,
            KEY_V = 0x56,
            KEY_Y = 0x59,
            KEY_Z = 0x5A,
            ADD = 0x6B,
            SUBTRACT = 0x6D
        }

        /// <summary>Keyboard scan codes (set 1) of the keys NProj231 sends them with; NONE for none.</summary>
        public enum SCANCODE : ushort
        {
            NONE = 0x00,
            KEY_1 = 0x02,
            KEY_3 = 0x04,
            KEY_6 = 0x07,
            KEY_7 = 0x08,
            KEY_8 = 0x09,
            KEY_0 = 0x0B,
            KEY_Q = 0x10,
            KEY_E = 0x12,
            KEY_R = 0x13,
            KEY_Z = 0x2C,
            KEY_C = 0x2E,
            KEY_B = 0x30
        }

        public static void InputKey(VK key, bool shift, bool ctrl, bool alt = false, bool win = false, SCANCODE scanCode = SCANCODE.NONE)
        {
            List<string> keys = new List<string>();
            if (win) keys.Add("win");
            if (ctrl) keys.Add("ctrl");
            if (alt) keys.Add("alt");
            if (shift) keys.Add("shift");
            keys.Add(key.ToString());
            Console.WriteLine("SimulateInput: key " + string.Join("+", keys) + (scanCode == SCANCODE.NONE ? "" : " scancode " + scanCode));
        }

        public static void InputMouse(int x, int y, bool left, bool right, bool middle)
        {
            Console.WriteLine("SimulateInput: mouse at (" + x + ", " + y + ")" + (left ? " left" : "") + (right ? " right" : "") + (middle ? " middle" : "") + " click");
        }
    }
}
