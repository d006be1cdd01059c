using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Mccs.DataTypes
{
    /// <summary>
    /// A physical monitor handle and its description, as GetPhysicalMonitorsFromHMONITOR fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct PhysicalMonitor
    {
        public IntPtr PhysicalMonitorPtr;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string PhysicalMonitorDescription;
    }
}
