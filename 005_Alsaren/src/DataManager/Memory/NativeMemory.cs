/*
 * Copies and clears blocks of unmanaged memory, reads the machine's memory figures through
 * kernel32, and binds the native VCL library's tracked allocate and free pair. Copy and MemZero
 * work on raw pointers and check nothing, so the caller must own length bytes at each address.
 * GlobalMemoryStatus fills a MEMORYSTATUSEX, and DumpGlobalMemoryStatus turns it into one log
 * line, catching any failure, such as kernel32 not loading, into text.
 */
using System;
using System.Runtime.InteropServices;

namespace Alsaren.DataManager.Memory
{
    /// <summary>
    /// Copies and clears unmanaged memory, and reads the machine's memory status (Windows).
    /// </summary>
    public static class NativeMemory
    {
        public static unsafe void Copy(IntPtr destination, IntPtr source, long length)
        {
            // Buffer.MemoryCopy takes the source first, the reverse of this method's order;
            // passing length as the destination size makes it copy exactly length bytes.
            Buffer.MemoryCopy(source.ToPointer(), destination.ToPointer(), length, length);
        }

        public static unsafe void MemZero(IntPtr address, long length)
        {
            byte* p = (byte*)address.ToPointer();
            long i = 0;
            // Clears eight bytes per step, then the tail byte by byte: with length 13, the first
            // loop clears bytes 0 to 7 and stops because 8 + 8 > 13, and the second loop clears
            // bytes 8 to 12. A length of zero or less writes nothing.
            for (; i + sizeof(long) <= length; i += sizeof(long))
            {
                *(long*)(p + i) = 0;
            }
            for (; i < length; i++)
            {
                p[i] = 0;
            }
        }

        public static MEMORYSTATUSEX GlobalMemoryStatus()
        {
            // The Win32 call expects dwLength to be the structure's size (64 bytes: two uints and
            // seven ulongs) before it fills the rest.
            var status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX)) };
            GlobalMemoryStatusEx(ref status);
            return status;
        }

        public static string DumpGlobalMemoryStatus()
        {
            try
            {
                var status = GlobalMemoryStatus();
                return string.Format("MemoryLoad:{0}%, TotalPhys:{1}, AvailPhys:{2}, TotalVirtual:{3}, AvailVirtual:{4}",
                    status.dwMemoryLoad, status.ullTotalPhys, status.ullAvailPhys, status.ullTotalVirtual, status.ullAvailVirtual);
            }
            catch (Exception ex)
            {
                // Returns the failure as text rather than throwing, so a caller that only logs
                // this line keeps running.
                return "GlobalMemoryStatus failed: " + ex.Message;
            }
        }

        /// <summary>
        /// Tracked allocation in the native VCL library (the non-Windows image path); the file and
        /// line tag the block. Free it with VCL_AlsarenMemoryDeallocate.
        /// </summary>
        [DllImport("libAlsaren_VCL_Native.so", CharSet = CharSet.Ansi, EntryPoint = "VCL_AlsarenMemoryAllocate")]
        public static extern IntPtr VCL_AlsarenMemoryAllocate(string file, int line, int size);

        [DllImport("libAlsaren_VCL_Native.so", EntryPoint = "VCL_AlsarenMemoryDeallocate")]
        public static extern void VCL_AlsarenMemoryDeallocate(IntPtr address);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);
    }

    /// <summary>
    /// The Win32 MEMORYSTATUSEX structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MEMORYSTATUSEX
    {
        /// <summary>
        /// LayoutKind.Sequential keeps this order, which must match the Win32 structure field for
        /// field.
        /// </summary>
        public uint dwLength;
        public uint dwMemoryLoad;
        public ulong ullTotalPhys;
        public ulong ullAvailPhys;
        public ulong ullTotalPageFile;
        public ulong ullAvailPageFile;
        public ulong ullTotalVirtual;
        public ulong ullAvailVirtual;
        public ulong ullAvailExtendedVirtual;
    }
}
