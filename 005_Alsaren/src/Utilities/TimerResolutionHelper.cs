/*
 * Reads and adjusts the system timer resolution through ntdll's NtQueryTimerResolution and
 * NtSetTimerResolution, converting their 100-nanosecond units to milliseconds. The static
 * constructor logs the range and the current value on first use.
 */
using System.Runtime.InteropServices;
using Alsaren.Infrastructure;

namespace Alsaren.Utilities
{
    public static class TimerResolutionHelper
    {
        /// <summary>
        /// 10000 units of 100 ns make 1 ms, so 156250 reads as 15.625 ms.
        /// </summary>
        private const double UnitScale = 10000.0;

        static TimerResolutionHelper()
        {
            NtQueryTimerResolution(out var minRes, out var maxRes, out var currentRes);
            Logger.ForceWriteLine("Timer resolution: MinRes: {0}ms, MaxRes: {1}ms, current: {2}ms",
                minRes/UnitScale, maxRes/UnitScale, currentRes/UnitScale);
        }
        
        [DllImport("ntdll.dll", SetLastError = true)]
        private static extern int NtQueryTimerResolution(out uint minimumResolution, out uint maximumResolution,
            out uint currentResolution);

        [DllImport("ntdll.dll", SetLastError = true)]
        private static extern int NtSetTimerResolution(uint desiredResolution, [MarshalAs(UnmanagedType.U1)] bool setResolution, out uint currentResolution);

        public static double GetCurrentResolution()
        {
            NtQueryTimerResolution(out var minRes, out var maxRes, out var currentRes);
            return currentRes/UnitScale;
        }

        public static void SetResolution(double milliseconds)
        {
            NtQueryTimerResolution(out var minRes, out var maxRes, out var currentRes);
            var desiredRes = (uint) (milliseconds*UnitScale);

            // The reported minimum is the largest value and the maximum is the smallest, so
            // desiredRes is clamped into [maxRes, minRes].
            if (desiredRes > minRes) desiredRes = minRes;
            else if (desiredRes < maxRes) desiredRes = maxRes;

            var oldRes = currentRes;

            // Differences up to 1000 units (0.1 ms) are left alone.
            if (System.Math.Abs((long) desiredRes - (long) currentRes) > 1000)
            {
                var lastRes = 0u;
                // While the current resolution is finer than desired, calls with setResolution
                // false and rereads the result, stopping once it reaches desiredRes or stops
                // changing.
                while (desiredRes > currentRes && lastRes != currentRes)
                {
                    lastRes = currentRes;
                    NtSetTimerResolution(lastRes, false, out currentRes);
                    Logger.ForceWriteLineIf(lastRes != currentRes, "TimerResolution.Change: {0} -> {1}.", 
                        lastRes/UnitScale, currentRes/UnitScale);
                }

                // Requests desiredRes only if the current value is still more than 0.1 ms coarser.
                // Example: with desired 10000 (1 ms) and current 156250, it requests 10000.
                if (desiredRes + 1000 < currentRes)
                {
                    NtSetTimerResolution(desiredRes, true, out currentRes);
                    Logger.ForceWriteLine("TimerResolution.Try: expected:{0}, actual: {1} to {2}",
                                          desiredRes / UnitScale, oldRes / UnitScale, currentRes / UnitScale);
                }
            }
        }
    }
}
