/*
 * Keeps the system and display awake while PreventSleep is in effect and undoes it with
 * ResotreSleep, which acts only after a PreventSleep call. PreventSleep calls SystemParametersInfo
 * with action 0x0011 and uParam 0 and sets the System, Display and Continus execution flags. The
 * restore repeats that call with uParam 1 and sets Continus alone, which clears the other two
 * requirements.
 */
using System;
using System.Runtime.InteropServices;

namespace vCloud.Windows.Helpers
{
    public class SystemSleepHelper
    {
        [Flags]
        enum ExecutionFlag : uint
        {
            System = 0x00000001,
            Display = 0x00000002,
            Continus = 0x80000000,
        }

        [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState")]
        static extern uint SetThreadExecutionState(ExecutionFlag flags);

        [DllImport("user32", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

        private static bool _sleepPrevented = false;



        public static void PreventSleep()
        {
            SystemParametersInfo(0x0011, 0, "0", 0);
            SetThreadExecutionState(ExecutionFlag.System | ExecutionFlag.Display | ExecutionFlag.Continus);
            _sleepPrevented = true;
        }

        public static void ResotreSleep()
        {
            if (_sleepPrevented)
            {

                SystemParametersInfo(0x0011, 1, "0", 0);
                SetThreadExecutionState(ExecutionFlag.Continus);
                _sleepPrevented = false;
            }
        }
    }
}
