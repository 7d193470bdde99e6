/*
 * Fixed colour pairs for the info banner: the main window's ShowInfo picks the success pair or the
 * error pair.
 */
using System.Drawing;

namespace Obtedex.EncoreBasic.Infrastructure
{
    /// <summary>
    /// The colours of the info banner.
    /// </summary>
    public static class EncoreBasicColor
    {
        public static Color ErrorForeColor => Color.DarkRed;

        public static Color ErrorBackColor => Color.MistyRose;

        public static Color SuccessForeColor => Color.DarkGreen;

        public static Color SuccessBackColor => Color.Honeydew;

        public static Color TransparentColor => Color.Transparent;
    }
}
