/*
 * Delegate shape for a window procedure taking a window handle, a message, and two pointer-sized
 * parameters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace vCloud.Windows.Views.Controls.NotifyIcon.Interop
{
    public delegate IntPtr WindowProcedureHandler(IntPtr hwnd, uint uMsg, IntPtr wparam, IntPtr lparam);

}
