/*
 * Enumerates the present devices of one interface class through SetupAPI and turns each into a
 * typed Device. The non-generic base holds the class GUID and two GetProperty helpers that read a
 * device registry property as a string or an int, falling back to a caller default. The generic
 * subclass walks the interfaces, passes each device with a non-empty instance ID to the abstract
 * CreateDevice factory, and collects the returned pairs into a dictionary. The device info set is
 * destroyed before GetDevices returns, so devices must not keep that handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Alsaren.Infrastructure;

namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// 设备类
    /// </summary>
    internal abstract class DeviceClass
    {
        /// <summary>
        /// 设备类构造函数
        /// </summary>
        /// <param name="classGuid">类标示</param>
        protected DeviceClass(Guid classGuid)
        {
            // Used both to build the device info set and to enumerate its interfaces.
            ClassGuid = classGuid;
        }

        #region PropertyDefine

        /// <summary>
        /// 类guid
        /// </summary>
        internal Guid ClassGuid { get; private set; }

        #endregion PropertyDefine

        #region Internalmethods

        /// <summary>
        /// Reads into a fixed 1024-byte unmanaged buffer; if the call fails, for example because
        /// the property is absent or larger than the buffer, defaultValue is returned unchanged.
        /// </summary>
        internal static string GetProperty(IntPtr deviceInfoSet,
            SP_DEVINFO_DATA devData, DevicePropertyEnum property, string defaultValue)
        {
            //设置枚举的属性类型.
            var propertyRegDataType = 0u;
            uint requiredSize;
            var DEVICE_PROPERTY_SIZE = 1024;
            var value = defaultValue;
            var miniDevicePropertyBuilder = Marshal.AllocHGlobal(DEVICE_PROPERTY_SIZE);

            if ((SetupAPI.SetupDiGetDeviceRegistryProperty(
                deviceInfoSet,
                ref devData,
                property,
                out propertyRegDataType,
                miniDevicePropertyBuilder,
                (uint)DEVICE_PROPERTY_SIZE,
                out requiredSize)))
            {
                // The text is read as ANSI up to the first zero byte, so only the first entry of a
                // multi-string property would come back.
                value = Marshal.PtrToStringAnsi(miniDevicePropertyBuilder);
            }
            // Freed only after the text has been copied into a managed string.
            Marshal.FreeHGlobal(miniDevicePropertyBuilder);
            return value;
        }

        /// <summary>
        /// Same pattern for DWORD properties with a buffer of exactly sizeof(int), 4 bytes; a
        /// property larger than that makes the call fail and the default is returned.
        /// </summary>
        internal static int GetProperty(IntPtr deviceInfoSet,
            SP_DEVINFO_DATA devData, DevicePropertyEnum property, int defaultValue)
        {
            //设置枚举的属性类型.
            var propertyRegDataType = 0u;
            uint requiredSize;
            var INT32_SIZE = Marshal.SizeOf(typeof(int));
            var value = defaultValue;
            var miniDevicePropertyBuilder = Marshal.AllocHGlobal(INT32_SIZE);

            if ((SetupAPI.SetupDiGetDeviceRegistryProperty(
                deviceInfoSet,
                ref devData,
                property,
                out propertyRegDataType,
                miniDevicePropertyBuilder,
                (uint)INT32_SIZE,
                out requiredSize)))
            {
                value = (int)Marshal.PtrToStructure(miniDevicePropertyBuilder, typeof(int));
            }
            Marshal.FreeHGlobal(miniDevicePropertyBuilder);
            return value;
        }

        #endregion Internalmethods
    }


    /// <summary>
    /// 设备类
    /// </summary>
    /// <typeparam name="T">存储设备实体</typeparam>
    internal abstract class DeviceClass<T, K> : DeviceClass where T : Device
    {
        #region Abstractmethods

        /// <summary>
        /// 设备工厂
        /// </summary>
        /// <param name="deviceInfoSet">存储设备实体</param>
        /// <param name="deviceInfoData">设备类域</param>
        /// <param name="path">设备路径</param>
        /// <returns>存储设备实体</returns>
        internal abstract KeyValuePair<K, T> CreateDevice(IntPtr deviceInfoSet,
            SP_DEVINFO_DATA deviceInfoData, string path);

        /// <summary>
        /// 设备类构造函数
        /// </summary>
        /// <param name="classGuid">类标示</param>
        protected DeviceClass(Guid classGuid)
            : base(classGuid)
        {
        }

        #endregion Abstractmethods

        #region PublicMethods

        /// <summary>
        /// 获得设备组
        /// </summary>
        /// <returns>设备组,如果失败则为null</returns>
        public Dictionary<K, T> GetDevices()
        {
            // On any exception the dictionary is cleared, so callers get an empty dictionary
            // rather than null or a partial result.
            var devices = new Dictionary<K, T>();
            var deviceInfoSet = IntPtr.Zero;
            try
            {
                // Copied to a local because the SetupAPI calls take the GUID by ref.
                var ClassGuid = this.ClassGuid;

                //获取设备设置组实例(Handle).
                deviceInfoSet = SetupAPI.SetupDiGetClassDevs(ref ClassGuid, null, IntPtr.Zero,
                    DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_DEVICEINTERFACE);

                // DIGCF_PRESENT limits the set to attached devices and DIGCF_DEVICEINTERFACE makes
                // ClassGuid an interface class; a failed open is thrown as Win32Exception so it
                // goes through the same log-and-clear path.
                if (deviceInfoSet != Native.INVALID_HANDLE)
                {
                    //MSDN:
                    //You must set this structure's cbSize member to sizeof(SP_DEVICE_INTERFACE_DATA)
                    //     before calling this function.

                    var NumberOfDevices = true; //循环测试是否继续执行.
                    var deviceIndex = 0;
                    // SetupDiEnumDeviceInterfaces returns false once deviceIndex passes the last
                    // interface, or on error, which ends the loop; the index starts at 0 and rises
                    // by one each pass.
                    while (NumberOfDevices)
                    {
                        //设备,接口数据
                        var deviceInfoData = new SP_DEVICE_INTERFACE_DATA();
                        deviceInfoData.cbSize = Marshal.SizeOf(deviceInfoData);

                        //枚举设备接口,填充deviceInfoData(传引用).
                        NumberOfDevices = SetupAPI.SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero,
                            ref ClassGuid, (uint)deviceIndex, ref deviceInfoData);
                        if (NumberOfDevices)
                        {
                            var devData = new SP_DEVINFO_DATA();
                            devData.cbSize = Marshal.SizeOf(devData);

                            //必须设置结构体的(Size).
                            var deviceInterfaceDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
                            
                            // cbSize must be the size of the fixed header, not of the whole
                            // struct: 8 on 64-bit, otherwise 4 plus one character, e.g. 4 + 2 = 6
                            // with two-byte characters.
                            deviceInterfaceDetailData.cbSize = IntPtr.Size == 8
                                ? 8
                                : 4 + Marshal.SystemDefaultCharSize;
                            //确定设备类返回所需缓存的大小.
                            uint requiredSize = 0;
                            // The managed struct size is passed as the buffer size, so a device
                            // whose path does not fit makes the detail call fail and that device
                            // is skipped.
                            var memberNumberOfBytes = (uint)Marshal.SizeOf(deviceInterfaceDetailData);

                            //取得数据.
                            if (SetupAPI.SetupDiGetDeviceInterfaceDetail(
                                deviceInfoSet,
                                ref deviceInfoData,
                                ref deviceInterfaceDetailData,
                                memberNumberOfBytes,
                                out requiredSize,
                                ref devData))
                            {
                                //获得ID
                                var sb = new StringBuilder((int)memberNumberOfBytes);
                                // The instance ID is used only to test that the device node
                                // resolves; an empty ID skips the device.
                                SetupAPI.CM_Get_Device_ID(devData.DevInst, sb, (Int32)memberNumberOfBytes, 0);
                                var deviceId = sb.ToString();
                                if (!string.IsNullOrEmpty(deviceId))
                                {
                                    //创建设备
                                    var pair = CreateDevice(deviceInfoSet, devData, deviceInterfaceDetailData.GetDevicePath());
                                    // A factory rejects a device by returning a pair with a null
                                    // Value.
                                    if (pair.Value != null)
                                    {
                                        // Dictionary.Add throws on a duplicate key, which the
                                        // catch turns into an empty result.
                                        devices.Add(pair.Key, pair.Value);
                                    }
                                }
                            }
                        }

                        deviceIndex++;
                    }
                }
                else
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Get devices failed! ex:{0}", ex);
                devices.Clear();
            }
            finally
            {
                // Runs whether enumeration succeeded or threw, releasing the info set.
                if (deviceInfoSet != IntPtr.Zero)
                {
                    SetupAPI.SetupDiDestroyDeviceInfoList(deviceInfoSet);
                }
            }
            return devices;
        }

        #endregion PublicMethods
    }
}
