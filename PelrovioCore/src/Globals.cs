using System.Drawing;
using System.Windows.Forms;
using MapWinGIS;

namespace Pelrovio.Core
{
    /// <summary>
    /// Application-wide messages and the shared MapWinGIS utilities.
    /// </summary>
    public static class Globals
    {
        private static Utils _utils;

        public static Utils Utils
        {
            get { return _utils ?? (_utils = new UtilsClass()); }
        }

        public static void MessageWarn(string message)
        {
            MessageBox.Show(message, Constants.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void MessageInfo(string message)
        {
            MessageBox.Show(message, Constants.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Turns an OLE colour (0x00BBGGRR) into a Color.
        /// </summary>
        public static Color UintToColor(uint color)
        {
            return ColorTranslator.FromOle((int)color);
        }
    }
}
