/*
 * Finds the present devices of a device interface class through SetupAPI and records the device
 * path of each one. It also exposes the Win32 device-change constants, the notification register
 * and unregister imports, and the matching broadcast structure. FindDeviceFromGuid opens a device
 * information set for the class and walks its interfaces by index until enumeration fails. It
 * reads each interface's detail to get its path, then releases the set in a finally block.
 * Failures during the walk are logged through Logger rather than thrown.
 */
using System;
using System.Runtime.InteropServices;
using Alsaren.Services.StorageVolumeService.Devices;
using Alsaren.Infrastructure;

namespace HardKeyboardAdapter
{
    /// <summary>
    /// 设备操作类
    /// </summary>
    internal sealed class DeviceManagement
    {
        /// <summary>
        /// Win32 values for the device-change window message, its arrival and removal events, the
        /// broadcast device types and the RegisterDeviceNotification flags.
        /// </summary>
        internal const int DBT_DEVICEARRIVAL = 0x8000;
        internal const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        internal const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        internal const int DBT_DEVTYP_HANDLE = 6;
        internal const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;
        internal const int DEVICE_NOTIFY_SERVICE_HANDLE = 1;
        internal const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        internal const int WM_DEVICECHANGE = 0x219;
        internal const int DIGCF_PRESENT = 2;
        internal const int DIGCF_DEVICEINTERFACE = 0x10;

        /// <summary>
        /// SetLastError lets a caller read the Win32 error through Marshal.GetLastWin32Error after
        /// a failed call.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, int Flags);

        [DllImport(@"user32.dll", SetLastError = true)]
        internal static extern bool UnregisterDeviceNotification(IntPtr Handle);

        /// <summary>
        /// 设备数据
        /// </summary>
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            /// <summary>
            /// Field order and types follow the Win32 DEV_BROADCAST_DEVICEINTERFACE layout, so
            /// reordering them would break marshalling.
            /// </summary>
            internal int dbcc_size;
            internal int dbcc_devicetype;
            internal int dbcc_reserved;
            internal Guid dbcc_classguid;
            /// <summary>
            /// Holds only the first character of a variable-length name that follows in unmanaged
            /// memory; the full name has to be read from the original pointer.
            /// </summary>
            internal short dbcc_name;
        }

        /// <summary>
        /// 设备操作类的构造函数
        /// </summary>
        public DeviceManagement()
        {
        }

        /// <summary>
        /// 对应设备是否绑定
        /// </summary>
        /// <param name="myGuid"></param>
        /// <param name="devicePathName"></param>
        /// <returns></returns>
        internal bool FindDeviceFromGuid(Guid myGuid, ref string[] devicePathName)
        {
            uint bufferSize = 0;
            IntPtr mDeviceInfoSet = IntPtr.Zero;
            bool needContinue = false;
            SP_DEVICE_INTERFACE_DATA mDeviceInterfaceData = new SP_DEVICE_INTERFACE_DATA();
            bool returndata = false;

            try
            {
                // DIGCF_PRESENT limits the set to devices attached now, and DIGCF_DEVICEINTERFACE
                // makes myGuid an interface class rather than a setup class.
                mDeviceInfoSet = SetupAPI.SetupDiGetClassDevs(
                    ref myGuid,
                    null,
                    IntPtr.Zero,
                    DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_DEVICEINTERFACE
                );

                bool result = false;
                uint i = 0;
                // cbSize must be set before enumeration, because the call checks it against the
                // structure size it expects.
                mDeviceInterfaceData.cbSize = Marshal.SizeOf(mDeviceInterfaceData);

                // The index i serves both as the enumeration index and as the slot in
                // devicePathName. The loop ends only when enumeration finds no interface at i.
                while (!needContinue)
                {
                    if (!SetupAPI.SetupDiEnumDeviceInterfaces(
                        mDeviceInfoSet,
                        IntPtr.Zero,
                        ref myGuid,
                        i,
                        ref mDeviceInterfaceData))
                    {
                        needContinue = true;
                        continue;
                    }

                    SP_DEVINFO_DATA devdata = new SP_DEVINFO_DATA();
                    devdata.cbSize = Marshal.SizeOf(devdata);
                    SP_DEVICE_INTERFACE_DETAIL_DATA detaildata = new SP_DEVICE_INTERFACE_DETAIL_DATA();

                    if (IntPtr.Size == 8)
                        detaildata.cbSize = 8; // yes, it really is supposed to be 8 (at least in my testing on x64)
                    else
                        detaildata.cbSize = 4 + Marshal.SystemDefaultCharSize; // allowed for non CLR host nonsense

                    // bufferSize receives the size the API needs for the detail data.
                    uint nBytes = (uint)Marshal.SizeOf(detaildata);
                    bool bRet1 = SetupAPI.SetupDiGetDeviceInterfaceDetail(
                        mDeviceInfoSet,
                        ref mDeviceInterfaceData,
                        ref detaildata,
                        nBytes,
                        out bufferSize,
                        ref devdata
                    );
                    // A failed detail call is only logged with its index. The loop continues and
                    // still stores whatever GetDevicePath returns for that slot.
                    if (bRet1 == false)
                    {
                        Logger.WriteLineError("FindDeviceFromGuid call SetupDiGetDeviceInterfaceDetail failed at {0}.", i);
                    }

                    // devicePathName needs at least one slot per present interface. A shorter
                    // array throws, the catch logs it, and the method returns false even if
                    // earlier paths were already stored.
                    devicePathName[i] = detaildata.GetDevicePath();
                    result = true;
                    i++;
                }

                // This is true only if at least one interface was enumerated, so a class with no
                // present interface returns false.
                returndata = result;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("FindDeviceFromGuid failed. {0}", ex);
            }
            finally
            {
                // The info set is released on every exit path, including after an exception.
                if (mDeviceInfoSet != IntPtr.Zero)
                {
                    SetupAPI.SetupDiDestroyDeviceInfoList(mDeviceInfoSet);
                }
            }
            return returndata;
        }

        /// <summary>
        /// 获取device的通知
        /// </summary>
        /// <param name="devicePathName"></param>
        /// <param name="formHandle"></param>
        /// <param name="classGuid"></param>
        /// <param name="deviceNotificationHandle"></param>
        /// <returns></returns>
        internal bool RegisterForDeviceNotifications(string devicePathName, IntPtr formHandle, Guid classGuid, ref IntPtr deviceNotificationHandle)
        {
            return false;
        }

        /// <summary>
        /// 清除device的接收
        /// </summary>
        /// <param name="deviceNotificationHandle"></param>
        internal void StopReceivingDeviceNotifications(IntPtr deviceNotificationHandle)
        {
        }
    }
}
