/*
 * Interop values for the tray icon: command codes 0 to 2 for add, modify and delete, icon version
 * numbers, flag bits selecting data members, and an integer point.
 */
using System;
using System.Drawing;

namespace vCloud.Windows.Views.Controls.NotifyIcon.Interop
{
    public enum MouseEvent
    {
        IconRightMouseUp,
        IconDoubleClick
    }

    public enum NotifyCommand
    {
        Add = 0,
        Modify = 1,
        Delete = 2
    }

    public enum NotifyIconVersion
    {
        Win95 = 0,
        Win2000 = 3,
        Vista = 4
    }

    [Flags]
    public enum IconDataMembers
    {
        Message = 1,
        Icon = 2,
        Tip = 4
    }

    public struct Point
    {
        public int X;
        public int Y;
    }
}
