using System.Runtime.InteropServices;

namespace vCloud.Windows.Helpers
{
    /// <summary>
    /// Whether keys are held down at this moment, read from the keyboard itself (user32
    /// GetAsyncKeyState) rather than from the event being handled: the chat input box asks for
    /// Ctrl+V and Ctrl+Enter.
    /// </summary>
    public static class KeyboardHelper
    {
        private const int VkControl = 0x11;
        private const int VkV = 0x56;

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        public static bool IsCtrlAsync => IsDown(VkControl);

        public static bool IsCtrlVAsync => IsCtrlAsync && IsDown(VkV);

        private static bool IsDown(int virtualKey)
        {
            // The high bit is set while the key is down.
            return (GetAsyncKeyState(virtualKey) & 0x8000) != 0;
        }
    }
}
