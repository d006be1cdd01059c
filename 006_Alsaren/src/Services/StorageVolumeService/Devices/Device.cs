/*
 * Wraps one storage device found through SetupAPI. The constructor checks its arguments, keeps the
 * owning device class and the interface path, and reads the class name, description, friendly name
 * and removal policy through DeviceClass.GetProperty. Subclasses such as Disk add their own data
 * after this constructor has filled Path.
 */
using System;

namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// 设备（存储设备）
    /// </summary>
    class Device
    {
        /// <summary>
        /// 设备拔插的方式
        /// </summary>
        public REMOVAL_POLICY RemovalPolicy { get; protected set; }

        /// <summary>
        /// 设备类
        /// </summary>
        public DeviceClass DeviceClass { get; private set; }

        /// <summary>
        /// 设备路径
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// 设备类名
        /// </summary>
        public string Class { get; private set; }

        /// <summary>
        /// 设备描述
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// 友好名
        /// </summary>
        public string FriendlyName { get; private set; }

        /// <summary>
        /// 设备。
        /// </summary>
        /// <param name="deviceInfoSet"></param>
        /// <param name="deviceClass"></param>
        /// <param name="deviceInfoData"></param>
        /// <param name="path"></param>
        internal Device(IntPtr deviceInfoSet, DeviceClass deviceClass,
            SP_DEVINFO_DATA deviceInfoData, string path)
        {
            if (deviceClass == null) throw new ArgumentNullException("deviceClass");
            // A handle equal to INVALID_HANDLE or to zero is rejected with ArgumentNullException,
            // the same as a null deviceClass.
            if (deviceInfoSet == Native.INVALID_HANDLE || deviceInfoSet == IntPtr.Zero)
            {
                throw new ArgumentNullException("deviceInfoSet");
            }
            DeviceClass = deviceClass;
            this.Path = path;
            // Each string property falls back to null when SetupAPI cannot read it, so Class,
            // Description and FriendlyName may be null even for a valid device.
            this.Class = DeviceClass.GetProperty(deviceInfoSet,
                deviceInfoData, DevicePropertyEnum.SPDRP_CLASS, null);
            this.Description = DeviceClass.GetProperty(deviceInfoSet,
                deviceInfoData, DevicePropertyEnum.SPDRP_DEVICEDESC, null);
            this.FriendlyName = DeviceClass.GetProperty(deviceInfoSet,
                deviceInfoData, DevicePropertyEnum.SPDRP_FRIENDLYNAME, null);
            // Default 0 sends a failed read into the fallback branch below.
            var removalPolicy =
                DeviceClass.GetProperty(deviceInfoSet, deviceInfoData, DevicePropertyEnum.SPDRP_REMOVAL_POLICY, 0);
            // Only 1 to 3 are cast to REMOVAL_POLICY; anything else becomes NoRemoval, e.g. 0 from
            // a failed read or 7.
            if (removalPolicy <= 0 || removalPolicy > 3)
            {
                this.RemovalPolicy = REMOVAL_POLICY.NoRemoval;
            }
            else
            {
                this.RemovalPolicy = (REMOVAL_POLICY)removalPolicy;
            }
        }
    }
}
