using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// One device of a device information set; cbSize must hold the marshalled size before use.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVINFO_DATA
    {
        public int cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;

        public static SP_DEVINFO_DATA Empty
        {
            get { return new SP_DEVINFO_DATA { cbSize = Marshal.SizeOf(typeof(SP_DEVINFO_DATA)) }; }
        }
    }
}
