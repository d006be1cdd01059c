/*
 * Checks whether a removable volume can be ejected and ejects it through Win32 volume and storage
 * control codes. Both public operations open the volume by drive letter with CreateFile, issue
 * DeviceIoControl calls on that handle and close it before returning. CheckCanEject keeps its
 * handle in a field under a lock. EjectVolume uses a local handle and the drive letter passed to
 * it rather than the one given to the constructor. Dispose closes any handle still held in the
 * field.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Alsaren.Infrastructure;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Services.StorageVolumeService
{
    public class RemovableMediaHelper : IDisposable
    {
        /// <summary>
        /// Every wrapper below passes one-byte buffers by reference. The size arguments tell the
        /// system how many of those bytes to use: zero for output always, and zero for input except
        /// in the media-removal request.
        /// </summary>
        [DllImport("Kernel32.dll")]
        static extern bool DeviceIoControl(
            SafeFileHandle hDevice,         // handle to volume
            uint dwIoControlCode,   // control code of the operation
            ref byte inBuffer,      // input data buffer
            uint nInBufferSize,     // size of input data buffer
            ref byte outBuffer,          // output data buffer
            int nOutBufferSize,     // size of output data buffer
            ref uint pBytesReturned,    // number of bytes returned
            IntPtr lpOverlapped             // overlapped information
            );

        /// <summary>
        /// Access, creation and control-code values as defined by the Win32 API.
        /// </summary>
        const uint GENERIC_READ = 0x80000000;
        const uint GENERIC_WRITE = 0x40000000;
        const uint OPEN_EXISTING = 3;
        const uint FSCTL_LOCK_VOLUME = 0x00090018;
        const int FSCTL_UNLOCK_VOLUME = 0x0009001c;
        public const uint FSCTL_DISMOUNT_VOLUME = 0x00090020;
        public const uint IOCTL_STORAGE_MEDIA_REMOVAL = 0x002d4804;
        public const uint IOCTL_STORAGE_EJECT_MEDIA = 0x002d4808;

        private readonly string _driveName;
        private readonly object _mutex = new object();
        /// <summary>
        /// Opened by CheckCanEject and closed again before it returns; EjectVolume opens and closes
        /// its own handle.
        /// </summary>
        private SafeFileHandle _hVolume;

        /// <summary>
        /// Only null or empty names are rejected here; nothing else about the name is checked until
        /// a volume is opened.
        /// </summary>
        public RemovableMediaHelper(string driveName)
        {
            if (string.IsNullOrEmpty(driveName))
            {
                throw new ArgumentException("driveName");
            }

            _driveName = driveName;
        }

        public void Dispose()
        {
            if (_hVolume != null)
            {
                _hVolume.Close();
            }
        }

        /// <summary>
        /// 检查是否能够弹出存储盘
        /// 如果存储盘有打开的文件句柄则不能锁定存储盘
        /// </summary>
        /// <returns></returns>
        public bool CheckCanEject()
        {
            // The lock serialises callers sharing this instance, since they all use the one
            // _hVolume field.
            lock (_mutex)
            {
                var result = false;
                try
                {
                    if (_hVolume == null)
                    {
                        _hVolume = OpenVolume(_driveName);
                    }

                    if (!_hVolume.IsInvalid)
                    {
                        // Locking fails while any other handle to the volume is open, so a
                        // successful lock, released at once, means the media can be ejected. An
                        // invalid handle or a failed lock leaves the result false.
                        if (LockVolume(_hVolume))
                        {
                            UnLockVolume(_hVolume);
                            result = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, so the caller sees false.
                    Logger.WriteLineWarning("Unkown error in RomovableMediaHelper.CheckCanEject, details:{0}.", ex);
                }
                finally
                {
                    // The handle is closed and cleared on every path so the next call opens a
                    // fresh one.
                    if (_hVolume != null)
                    {
                        _hVolume.Close();
                        _hVolume = null;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Only the first character is used, so "E", "E:" and "E:\" all open the volume path
        /// \\.\E:, and an empty name makes First throw. Read and write sharing lets the open
        /// succeed while others hold the volume. A failed open comes back as an invalid handle
        /// rather than an exception.
        /// </summary>
        private static SafeFileHandle OpenVolume(string driveName)
        {
            char driveLetter = driveName.First();
            string @string = "\\\\.\\" + driveLetter + ":";
            SafeFileHandle hVolume = CreateFile(@string,
                                                GENERIC_READ | GENERIC_WRITE,
                                                EFileShare.Read | EFileShare.Write,
                                                IntPtr.Zero,
                                                OPEN_EXISTING,
                                                0,
                                                IntPtr.Zero);
            return hVolume;
        }

        /// <summary>
        /// Sends FSCTL_LOCK_VOLUME with no input or output bytes and returns the DeviceIoControl
        /// success flag.
        /// </summary>
        static bool LockVolume(SafeFileHandle deviceHandle)
        {
            var outbuff = new byte[1];
            var inbuff = new byte[1];
            uint bytesReturned = 0;

            bool bResult = DeviceIoControl(deviceHandle,
                                           FSCTL_LOCK_VOLUME,
                                           ref inbuff[0], 0,
                                           ref outbuff[0], 0,
                                           ref bytesReturned, IntPtr.Zero);
            return bResult;

        }

        /// <summary>
        /// The result of the unlock request is ignored.
        /// </summary>
        static void UnLockVolume(SafeFileHandle deviceHandle)
        {
            var outbuff = new byte[1];
            var inbuff = new byte[1];
            uint bytesReturned = 0;

            DeviceIoControl(deviceHandle,
                            FSCTL_UNLOCK_VOLUME,
                            ref inbuff[0], 0,
                            ref outbuff[0], 0,
                            ref bytesReturned, IntPtr.Zero);

        }

        bool DismountVolume(SafeFileHandle deviceHandle)
        {
            var outbuff = new byte[1];
            var inbuff = new byte[1];
            uint bytesReturned = 0;

            return DeviceIoControl(deviceHandle,
                                   FSCTL_DISMOUNT_VOLUME,
                                   ref inbuff[0], 0,
                                   ref outbuff[0], 0,
                                   ref bytesReturned, IntPtr.Zero);
        }

        /// <summary>
        /// The single input byte is the boolean of the media-removal request: 1 prevents removal, 0
        /// allows it.
        /// </summary>
        bool PreventRemovalOfVolume(SafeFileHandle deviceHandle, bool fPreventRemoval)
        {
            var outbuff = new byte[1];
            var inbuff = new byte[1];
            uint bytesReturned = 0;

            /*BOOLEAN*/
            inbuff[0] = Convert.ToByte(fPreventRemoval);

            return DeviceIoControl(deviceHandle,
                                   IOCTL_STORAGE_MEDIA_REMOVAL,
                                   ref inbuff[0], 1,
                                   ref outbuff[0], 0,
                                   ref bytesReturned, IntPtr.Zero);
        }

        bool AutoEjectVolume(SafeFileHandle deviceHandle)
        {
            var outbuff = new byte[1];
            var inbuff = new byte[1];
            uint bytesReturned = 0;

            return DeviceIoControl(deviceHandle,
                                   IOCTL_STORAGE_EJECT_MEDIA,
                                   ref inbuff[0], 0,
                                   ref outbuff[0], 0,
                                   ref bytesReturned, IntPtr.Zero);
        }

        void CloseVolume(SafeFileHandle deviceHandle)
        {
            deviceHandle.Close();
        }
        /// <summary>
        /// Runs lock, dismount, allow-removal and eject in that order, each only if the step before
        /// succeeded. Returns true when the media was ejected or at least dismounted. Returns false
        /// when the volume cannot be opened or the lock or dismount fails.
        /// </summary>
        public bool EjectVolume(string driveLetter)
        {
            SafeFileHandle deviceHandle;
            bool dismounted = false;//定义给设备断开信号标志
            bool ejected = false;//定义弹出电脑信号标志
            //先打开存储媒体 返回设备句柄
            deviceHandle = OpenVolume(driveLetter);
            if (deviceHandle.IsInvalid)
                return false;
            try
            {
                //先锁定逻辑存储媒体
                if (LockVolume(deviceHandle) && DismountVolume(deviceHandle))
                {
                    dismounted = true;
                    //告诉操作系统媒体可以被从物理驱动单元中安全的移除，通常是指通用串行总线媒体
                    if (PreventRemovalOfVolume(deviceHandle, false) && AutoEjectVolume(deviceHandle))
                        ejected = true;
                }
            }
            finally
            {
                // Closing the handle also releases the volume lock taken above.
                CloseVolume(deviceHandle);
            }
            if (ejected)
                Logger.WriteLineInfo(string.Format("Media in Drive {0} has been ejected safely.", driveLetter));
            else
            {
                // A dismounted volume whose eject failed still counts as success, with a message
                // that the media can be removed.
                if (dismounted)
                    Logger.WriteLineInfo(string.Format("Media in Drive {0} can be safely removed.", driveLetter));
                else
                    return false;
            }
            return true;
        }
        [DllImport("kernel32.dll")]
        static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, EFileShare dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);
    }
}
