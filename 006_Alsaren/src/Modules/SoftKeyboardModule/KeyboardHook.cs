using System;
using System.Text;

namespace Alsaren.Modules.SoftKeyboardModule
{
    public partial class SoftKeyboard
    {
        private partial class KeyboardHook
        {
            private const int WM_IME_ENDCOMPOSITION = 0x010E;
            private const int WM_IME_COMPOSITION = 0x010F;
            private const int WM_IME_NOTIFY = 0x0282;
            private const int IMN_CLOSECANDIDATE = 0x0004;
            private const int IMN_OPENCANDIDATE = 0x0005;
            private const int IMN_CHANGECANDIDATE = 0x0003;

            /// <summary>
            /// Follows the IME of the hooked window: its composition string and the candidates of
            /// the current page go to the keyboard. Messages are passed on, never handled here.
            /// </summary>
            private IntPtr WndProcForKeyboard(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                switch (msg)
                {
                    case WM_IME_COMPOSITION:
                        _keyboard.CompositionString = ReadCompositionString(hwnd);
                        break;
                    case WM_IME_ENDCOMPOSITION:
                        _keyboard.ResetCandidateList();
                        break;
                    case WM_IME_NOTIFY:
                        int command = wParam.ToInt32();
                        // Opening and changing the list both re-read it, since the page shown may
                        // have moved.
                        if (command == IMN_OPENCANDIDATE || command == IMN_CHANGECANDIDATE)
                        {
                            ReadCandidates(hwnd);
                        }
                        else if (command == IMN_CLOSECANDIDATE)
                        {
                            // Closing blanks every slot but keeps the slot count.
                            for (int i = 0; i < _keyboard.CandidateList.Count; i++)
                            {
                                _keyboard.UpdateCandidateItem(i, string.Empty);
                            }
                        }
                        break;
                }
                // Returning zero and leaving handled unset passes every message on to the window.
                return IntPtr.Zero;
            }

            private static string ReadCompositionString(IntPtr hwnd)
            {
                IntPtr immContext = Win32Apis.ImmGetContext(hwnd);
                try
                {
                    // With no buffer, the call returns the length in bytes. The string is UTF-16,
                    // so the byte count is twice the character count.
                    int size = Win32Apis.ImmGetCompositionString(immContext, Win32Apis.GCS_COMPSTR, null, 0);
                    if (size <= 0)
                    {
                        return string.Empty;
                    }
                    var buffer = new byte[size];
                    Win32Apis.ImmGetCompositionString(immContext, Win32Apis.GCS_COMPSTR, buffer, size);
                    return Encoding.Unicode.GetString(buffer);
                }
                finally
                {
                    // The context is released on every path, including the empty one.
                    Win32Apis.ImmReleaseContext(hwnd, immContext);
                }
            }

            /// <summary>
            /// Reads the first candidate list (CANDIDATELIST: size, style, count, selection, page
            /// start, page size, then one offset per candidate) and shows its current page.
            /// </summary>
            private void ReadCandidates(IntPtr hwnd)
            {
                IntPtr immContext = Win32Apis.ImmGetContext(hwnd);
                try
                {
                    int size = Win32Apis.ImmGetCandidateList(immContext, 0, null, 0);
                    // The array is sized before size is checked; a negative size gives an empty
                    // array, and the method then returns.
                    var list = new byte[Math.Max(size, 0)];
                    if (size <= 0 || Win32Apis.ImmGetCandidateList(immContext, 0, list, size) <= 0)
                    {
                        return;
                    }
                    // Fields are 4 bytes each, so count is at byte 8, the page start at 16 and the
                    // offsets from 24. Offsets count from the start of the list.
                    int count = BitConverter.ToInt32(list, 8);
                    int pageStart = BitConverter.ToInt32(list, 16);
                    // The number of slots is fixed by the keyboard, not by the IME page size.
                    // Slots past the last candidate get an empty string.
                    for (int i = 0; i < _keyboard.CandidateList.Count; i++)
                    {
                        int index = pageStart + i;
                        string candidate = string.Empty;
                        if (index < count)
                        {
                            // For example, candidate 3 has its offset at byte 24 + 3 * 4 = 36.
                            int offset = BitConverter.ToInt32(list, 24 + index * 4);
                            int end = offset;
                            // Scans two bytes at a time for the UTF-16 terminator, and stops at
                            // the buffer's end if there is none.
                            while (end + 1 < list.Length && (list[end] != 0 || list[end + 1] != 0))
                            {
                                end += 2;
                            }
                            candidate = Encoding.Unicode.GetString(list, offset, end - offset);
                        }
                        _keyboard.UpdateCandidateItem(i, candidate);
                    }
                }
                finally
                {
                    Win32Apis.ImmReleaseContext(hwnd, immContext);
                }
            }
        }
    }
}
