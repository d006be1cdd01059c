/*
 * Mouse gestures that can open the tray icon's popup: left click, right click or double click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using vCloud.Windows.Views.Controls.NotifyIcon.Interop;

using Brushes = System.Windows.Media.Brushes;
using DrawingIcon = System.Drawing.Icon;
using Size = System.Windows.Size;

namespace vCloud.Windows.Views.Controls.NotifyIcon
{
    public enum PopupActivationMode
    {
        LeftClick,
        RightClick,
        DoubleClick
    }
}
