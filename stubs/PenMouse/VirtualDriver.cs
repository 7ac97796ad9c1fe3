// Stand-in for the virtual pen/mouse driver (PenMouse, outside code) that feeds pen strokes on
// the plate to Windows as stylus or mouse input. It prints what it is asked to do.
using System;

namespace PenMouse
{
    public class VirtualDriver
    {
        private bool started;

        public void StartUp()
        {
            started = true;
            Console.WriteLine("VirtualDriver: start up");
        }

        public void EndUp()
        {
            started = false;
            Console.WriteLine("VirtualDriver: end up");
        }

        private void Input(string what, int x, int y, int? force = null)
        {
            Console.WriteLine("VirtualDriver: " + what + " (" + x + ", " + y + ")" + (force.HasValue ? " force " + force : "") + (started ? "" : " (driver not started)"));
        }

        public void StylusDown(int x, int y, int force)
        {
            Input("stylus down", x, y, force);
        }

        public void StylusMoveTo(int x, int y, int force)
        {
            Input("stylus move", x, y, force);
        }

        public void StylusUp(int x, int y, int force)
        {
            Input("stylus up", x, y, force);
        }

        public void StylusHover(int x, int y)
        {
            Input("stylus hover", x, y);
        }

        public void MouseDown(int x, int y)
        {
            Input("mouse down", x, y);
        }

        public void MouseMoveTo(int x, int y)
        {
            Input("mouse move", x, y);
        }

        public void MouseUp(int x, int y)
        {
            Input("mouse up", x, y);
        }

        public void MouseHover(int x, int y)
        {
            Input("mouse hover", x, y);
        }
    }
}
