/*
 * Pins the thread that constructs a ThreadAffinityMaskSetter to the CPUs set in a bit mask on
 * Windows, e.g. 0x3 allows CPUs 0 and 1, and marks the thread as needing its OS-thread identity
 * until Close. A mask of zero, or any other platform, leaves the thread unchanged.
 */
namespace UtilityService
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.ComponentModel;
    using Alsaren.Infrastructure;

    public class ThreadAffinityMaskSetter : IThreadAffinityMaskSetter
    {
        private uint _mask;
        public ThreadAffinityMaskSetter(uint mask)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                _mask = mask;
                Begin();
            }
        }


        private void Begin()
        {
            if (_mask != 0)
            {
                // GetCurrentThread returns a pseudo-handle that refers to the calling thread.
                IntPtr thread = Native32.GetCurrentThread();
                UIntPtr mask = new UIntPtr(_mask);
                // A zero return means failure; SetLastError on the import makes GetLastWin32Error
                // report the cause.
                if (Native32.SetThreadAffinityMask(thread, mask) == UIntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Tells the runtime the code depends on this physical thread; Close must pair it
                // on the same thread.
                Thread.BeginThreadAffinity();
                Logger.ForceWriteLine("Thread:{0}, Affinity:0x{1:X}", Native32.GetCurrentThreadId(), _mask);
            }
        }

        /// <summary>
        /// Ends only the runtime affinity region; the OS mask set in Begin stays on the thread.
        /// </summary>
        public void Close()
        {
            if (_mask != 0)
            {
                Thread.EndThreadAffinity();
            }
        }

        private static class Native32
        {
            [DllImport("kernel32.dll", EntryPoint = "GetCurrentThread")]
            public static extern IntPtr GetCurrentThread();

            [DllImport("kernel32", EntryPoint = "GetCurrentThreadId")]
            public static extern int GetCurrentThreadId();

            [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessorNumber", CharSet = CharSet.Auto,
                SetLastError = true)]
            public static extern int GetCurrentProcessorNumber();

            [DllImport("kernel32.dll", EntryPoint = "SetThreadAffinityMask", CharSet = CharSet.Auto,
                SetLastError = true)]
            public static extern UIntPtr SetThreadAffinityMask(IntPtr handle, UIntPtr mask);

        }
    }
}
