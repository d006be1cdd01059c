/*
 * Reports whether a mouse event was promoted from touch input, judged by its stylus device's
 * tablet type being Touch.
 */
using System.Windows;
using System.Windows.Input;

namespace Alsaren.Presentation.Controls.Commons
{
    public static class TouchExtensions
    {
        public static bool IsTouchPromotedMouseEvent(MouseEventArgs e)
        {
            var stylusDevice = e.StylusDevice;
            return
                stylusDevice != null
                && stylusDevice.TabletDevice != null
                && stylusDevice.TabletDevice.Type == TabletDeviceType.Touch;
        }
    }
}
