/*
 * Extends Device with the number Windows assigns to the storage device behind the interface path.
 * After the base constructor has filled Path, the constructor opens that path and asks for the
 * number with IOCTL_STORAGE_GET_DEVICE_NUMBER; any failure leaves DiskNumber at -1.
 */
using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// 存储设备。
    /// </summary>
    class Disk : Device
    {
        /// <summary>
        /// 磁盘Number
        /// printer = -1
        /// </summary>
        public int DiskNumber { get; private set; }

        /// <summary>
        /// 磁盘设备。
        /// </summary>
        /// <param name="deviceInfoSet"></param>
        /// <param name="deviceClass"></param>
        /// <param name="deviceInfoData"></param>
        /// <param name="path"></param>
        internal Disk(IntPtr deviceInfoSet, DiskDeviceClass deviceClass,
            SP_DEVINFO_DATA deviceInfoData, string path)
            : base(deviceInfoSet, deviceClass, deviceInfoData, path)
        {
            // Must run after the base constructor, which sets the Path this call opens.
            DiskNumber = GetDiskNumber();
        }

        /// <summary>
        /// 获取磁盘编号.
        /// </summary>
        /// <returns>-1&lt;=value,if value=-1 means maybe it is not a disk.</returns>
        private int GetDiskNumber()
        {
            var deviceNumber = -1;
            if (!string.IsNullOrEmpty(Path))
            {
                // Access 0 opens the device for querying only, so no read or write rights are
                // needed, and read/write sharing lets it open while others hold the device.
                var deviceHandle = Native.CreateFile(Path, 0,
                    (uint) Native.FILE_SHARE.READ | (uint) Native.FILE_SHARE.WRITE,
                    IntPtr.Zero,
                    (uint) Native.FILE_CREATION_DISPOSITION.OPEN_EXISTING,
                    0, IntPtr.Zero);
                if (deviceHandle != Native.INVALID_HANDLE)
                {
                    const Int32 bufferSize = 1024;
                    IntPtr ptrToStuff = Marshal.AllocHGlobal(bufferSize);
                    try
                    {
                        var bytesReturned = 0;
                        if (Native.DeviceIoControl(deviceHandle,
                            Native.IOCTL_STORAGE_GET_DEVICE_NUMBER, IntPtr.Zero, 0,
                            ptrToStuff, bufferSize, out bytesReturned, IntPtr.Zero))
                        {
                            // Parsed only when the driver wrote data; otherwise -1 stays.
                            if (bytesReturned > 0)
                            {
                                var deviceInfo = (STORAGE_DEVICE_NUMBER) Marshal.PtrToStructure(ptrToStuff,
                                    typeof (STORAGE_DEVICE_NUMBER));
                                deviceNumber = deviceInfo.DeviceNumber;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        deviceNumber = -1;
                    }
                    finally
                    {
                        // Handle and buffer are released on every path once the handle was opened.
                        Native.CloseHandle(deviceHandle);
                        Marshal.FreeHGlobal(ptrToStuff);
                    }
                }
            }
            return deviceNumber;
        }
    }
}
