namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// 设备属性
    /// </summary>
    internal enum DevicePropertyEnum : uint
    {
        SPDRP_DEVICEDESC = 0x00000000, // DeviceDesc
        SPDRP_DEVICEDESCW = 0x00000017, // DeviceDesc

        /// <summary> PnP Class(设备的类名)  </summary>
        SPDRP_CLASS = 0x00000007, // Class
        SPDRP_CLASSW = 0x00000018, // Class

        SPDRP_FRIENDLYNAME = 0x0000000C,
        /// <summary>
        /// Has the same value as SPDRP_CLASSW.
        /// </summary>
        SPDRP_FRIENDLYNAMEW = 0x00000018,

        SPDRP_REMOVAL_POLICY = 0x00000020, //移除设备的方式
    }
}
