/*
 * Declares the SetupAPI and configuration manager calls that build a device information set, walk
 * its devices and interfaces by index, and read each one's path, instance ID and registry
 * properties. A set obtained from these calls is released with SetupDiDestroyDeviceInfoList.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// setupapi.dll (and cfgmgr32.dll) entry points used to walk device interfaces.
    /// </summary>
    internal static class SetupAPI
    {
        /// <summary>
        /// Returns the handle of the set. On failure it returns INVALID_HANDLE_VALUE (-1), not
        /// zero.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr hwndParent, DIGCF flags);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr SetupDiGetClassDevsEx(ref Guid classGuid, string enumerator, IntPtr hwndParent, DIGCF flags,
            IntPtr deviceInfoSet, string machineName, IntPtr reserved);

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern IntPtr SetupDiCreateDeviceInfoList(IntPtr classGuid, IntPtr hwndParent = default(IntPtr));

        /// <summary>
        /// Enumeration runs by memberIndex from 0 upward. Past the last interface the call returns
        /// false, and GetLastError gives ERROR_NO_MORE_ITEMS.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid,
            uint memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

        /// <summary>
        /// Fills the fixed 256-character DevicePath of the detail struct. Before the call, its
        /// cbSize must hold the native header size, not the marshalled struct size.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
            ref SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, out uint requiredSize,
            ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceInstanceId(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData,
            StringBuilder deviceInstanceId, int deviceInstanceIdSize, IntPtr requiredSize);

        /// <summary>
        /// Declared Ansi, so string properties arrive as ANSI bytes in propertyBuffer. When the
        /// buffer is too small, requiredSize gives the number of bytes needed.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData,
            DevicePropertyEnum property, out uint propertyRegDataType, IntPtr propertyBuffer, uint propertyBufferSize, out uint requiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        /// <summary>
        /// Returns a CONFIGRET code, which is 0 on success, instead of setting the last error.
        /// </summary>
        [DllImport("cfgmgr32.dll", CharSet = CharSet.Auto)]
        internal static extern int CM_Get_Device_ID(uint devInst, StringBuilder buffer, int bufferLen, int flags);
    }
}
