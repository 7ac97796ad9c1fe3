// Stand-in for the virtual pen/mouse driver's native helpers (PenMouse, outside code): screen
// metrics come from Windows Forms instead of user32.
using System.Windows.Forms;

namespace PenMouse
{
    public static class NativeMethods
    {
        /// <summary>The primary screen's width (0, SM_CXSCREEN) or height (1, SM_CYSCREEN); 0 for other metrics.</summary>
        public static int GetSystemMetrics(int nIndex)
        {
            switch (nIndex)
            {
                case 0:
                    return Screen.PrimaryScreen.Bounds.Width;
                case 1:
                    return Screen.PrimaryScreen.Bounds.Height;
                default:
                    return 0;
            }
        }
    }
}
