/*
 * Managed mirrors of Win32 window types: an enumeration callback, a RECT, SetWindowPos flags and
 * special insert-after handles.
 */
using System;

namespace Alsaren.Modules.PrintModule
{
    public delegate bool CallBackPtr(IntPtr hwnd, int lParam);

    internal struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// Some names share a value, as in Win32: SWP_DRAWFRAME and SWP_FRAMECHANGED are both 0x0020,
    /// and SWP_NOOWNERZORDER and SWP_NOREPOSITION are both 0x0200.
    /// </summary>
    [Flags]
    internal enum SetWindowPosFlags : uint
    {
        SWP_ASYNCWINDOWPOS = 0x4000,
        SWP_DEFERERASE = 0x2000,
        SWP_DRAWFRAME = 0x0020,
        SWP_FRAMECHANGED = 0x0020,
        SWP_HIDEWINDOW = 0x0080,
        SWP_NOACTIVATE = 0x0010,
        SWP_NOCOPYBITS = 0x0100,
        SWP_NOMOVE = 0x0002,
        SWP_NOOWNERZORDER = 0x0200,
        SWP_NOREDRAW = 0x0008,
        SWP_NOREPOSITION = 0x0200,
        SWP_NOSENDCHANGING = 0x0400,
        SWP_NOSIZE = 0x0001,
        SWP_NOZORDER = 0x0004,
        SWP_SHOWWINDOW = 0x0040,
    }

    /// <summary>
    /// HWND_TOPMOST and HWND_NOTOPMOST are negative pseudo-handles that move a window into or out
    /// of the topmost band.
    /// </summary>
    internal enum SpecialWindowHandles
    {
        HWND_TOP = 0,
        HWND_BOTTOM = 1,
        HWND_TOPMOST = -1,
        HWND_NOTOPMOST = -2,
    }
}
