/*
 * Copies one control's position and size onto another, so the second exactly covers the first.
 */
using System.Windows.Forms;

namespace Pelrovio.Core.Helpers
{
    public static class ControlUtils
    {
        public static void MakeSameSize(Control from, Control to)
        {
            to.Left = from.Left;
            to.Top = from.Top;

            to.Width = from.Width;
            to.Height = from.Height;
        }
    }
}
