/*
 * Matches the Win32 low-level hook callback: it takes a hook code, wParam and lParam and returns
 * an IntPtr result.
 */
using System;

namespace Alsaren.Modules.SoftKeyboardModule
{
    internal delegate IntPtr LowLevelProc(int nCode, IntPtr wParam, IntPtr lParam);
}
