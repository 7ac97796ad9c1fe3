// Stand-in for the virtual pen/mouse driver's native helpers (PenMouse, outside code): screen
// metrics come from Windows Forms instead of user32.
using System.Windows.Forms;

namespace PenMouse
{
    public static class NativeMethods
    {
        public const int SM_CXSCREEN = 0;
        public const int SM_CYSCREEN = 1;

        /// <summary>The primary screen's width (SM_CXSCREEN) or height (SM_CYSCREEN); 0 for other metrics.</summary>
        public static int GetSystemMetrics(int nIndex)
        {
            switch (nIndex)
            {
                case SM_CXSCREEN:
                    return Screen.PrimaryScreen.Bounds.Width;
                case SM_CYSCREEN:
                    return Screen.PrimaryScreen.Bounds.Height;
                default:
                    return 0;
            }
        }
    }
}
