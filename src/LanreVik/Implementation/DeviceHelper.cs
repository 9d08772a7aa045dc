/*
 * Reads the display's logical pixels per inch for one axis from a new screen device context
 * through GetDeviceCaps, returning 96 when the context cannot be created. The using block releases
 * the handle on each call.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanreVik
{
    internal class DeviceHelper
    {
        const int LOGPIXELSX = 88; // Horizontal dots per inch
        const int LOGPIXELSY = 90; // Vertical dots per inch

        public static int PixelsPerInch(Orientation orientation)
        {
            int DesiredCapabilities = orientation == Orientation.Horizontal ? LOGPIXELSX : LOGPIXELSY;

            using (var ScreenDC = UnsafeNativeMethods.CreateDC("DISPLAY"))
            {
                if (ScreenDC.IsInvalid == true)
                {
                    return 96;
                }

                return UnsafeNativeMethods.GetDeviceCaps(ScreenDC, DesiredCapabilities);
            }
        }
    }
}
