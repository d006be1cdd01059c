/*
 * Modifier states as bit flags with Shift 1, Ctrl 2, Alt 4 and SGCAP 8; each combined member is
 * the sum of its parts, e.g. CtrlAltSGCAP = 2 + 4 + 8 = 14.
 */
using System;

namespace Alsaren.Modules.SoftKeyboardModule
{
    [Flags]
    public enum KeyboardStates
    {
        Normal = 0,
        Shift = 1,
        Ctrl = 2,
        CtrlShift = 3,
        Alt = 4,
        CtrlAlt = 6,
        CtrlAltShift = 7,
        SGCAP = 8,
        SGCAPShift = 9,
        CtrlAltSGCAP = 14
    }
}
