using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// Device interface detail with the device path inline; cbSize is the native header size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SP_DEVICE_INTERFACE_DETAIL_DATA
    {
        public int cbSize;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DevicePath;

        public string GetDevicePath()
        {
            return DevicePath;
        }
    }
}
