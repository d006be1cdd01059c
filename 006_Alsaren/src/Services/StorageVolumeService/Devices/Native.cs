/*
 * Declares the kernel32 calls used on a device path. A caller opens the device with CreateFile,
 * checks the handle it gets back, sends a control code with DeviceIoControl, and then closes the
 * handle.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// kernel32.dll file and device I/O entry points used on device paths.
    /// </summary>
    internal static class Native
    {
        /// <summary>
        /// CreateFile's IntPtr overload returns this value when it fails. Test against it, not
        /// against IntPtr.Zero.
        /// </summary>
        internal static readonly IntPtr INVALID_HANDLE = new IntPtr(-1);

        /// <summary>
        /// Control code that is passed to DeviceIoControl as ioControlCode.
        /// </summary>
        internal const uint IOCTL_STORAGE_GET_DEVICE_NUMBER = 0x002D1080;

        [Flags]
        internal enum FILE_SHARE : uint
        {
            READ = 0x00000001,
            WRITE = 0x00000002,
        }

        internal enum FILE_CREATION_DISPOSITION : uint
        {
            OPEN_EXISTING = 3,
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
            uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// Returns a SafeFileHandle, which closes itself when disposed, so it needs no CloseHandle.
        /// Test IsInvalid rather than comparing with INVALID_HANDLE.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, EFileShare shareMode, IntPtr securityAttributes,
            uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, IntPtr inBuffer, int inBufferSize,
            IntPtr outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

        /// <summary>
        /// Closes handles returned by the IntPtr overload of CreateFile.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);
    }
}
