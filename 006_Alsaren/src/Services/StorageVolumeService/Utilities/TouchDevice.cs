/*
 * Sorts present HID devices into the TouchDeviceType categories Touch and Mouse and reads the
 * system's maximum touch count. ParseTouchDevices walks the HID device interfaces through
 * SetupAPI, opens each device path and reads its top-level HID capabilities. For collections with
 * usage page 13 and usage 4, it records the path as Touch or Mouse depending on the first feature
 * value capability. The result maps each TouchDeviceType to one path, so later matches overwrite
 * earlier ones. Any exception empties the map and is logged, and the device info list is destroyed
 * in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Alsaren.Infrastructure;
using Alsaren.Services.StorageVolumeService.Utilities;
using Native = Alsaren.Services.StorageVolumeService.Devices.Native;
using SetupAPI = Alsaren.Services.StorageVolumeService.Devices.SetupAPI;
using DIGCF = Alsaren.Services.StorageVolumeService.Devices.DIGCF;
using SP_DEVICE_INTERFACE_DATA = Alsaren.Services.StorageVolumeService.Devices.SP_DEVICE_INTERFACE_DATA;
using SP_DEVINFO_DATA = Alsaren.Services.StorageVolumeService.Devices.SP_DEVINFO_DATA;
using SP_DEVICE_INTERFACE_DETAIL_DATA = Alsaren.Services.StorageVolumeService.Devices.SP_DEVICE_INTERFACE_DETAIL_DATA;
namespace Alsaren.Services.StorageVolumeService.Utilities
{
    internal static class TouchDevice
    {
        /// <summary>
        /// This interface class GUID is passed both to SetupDiGetClassDevs and to each
        /// SetupDiEnumDeviceInterfaces call, so only HID interfaces are listed.
        /// </summary>
        private static readonly Guid GUID_DEVINTERFACE_HID = new Guid(0x4D1E55B2, 0xF16F, 0x11CF, 0x88, 0xCB, 0x00,
            0x11, 0x11, 0x00, 0x00, 0x30);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetSystemMetrics(int n);

        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        public const int HIDP_STATUS_SUCCESS = 0x110000;
        private const uint OPEN_EXISTING = 3;
        private const int SM_MAXIMUMTOUCHES = 95;

        internal static Dictionary<TouchDeviceType, string> ParseTouchDevices()
        {
            Dictionary<TouchDeviceType, string> touchDeviceList = new Dictionary<TouchDeviceType, string>();
            Guid hidGuid = TouchDevice.GUID_DEVINTERFACE_HID;
            // DIGCF_PRESENT limits the set to devices attached now, and DIGCF_DEVICEINTERFACE
            // makes the GUID act as an interface class.
            IntPtr hDevInfo = SetupAPI.SetupDiGetClassDevs(ref hidGuid, null, IntPtr.Zero,
                DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_DEVICEINTERFACE);
            try
            {
                if (hDevInfo != IntPtr.Zero)
                {
                    bool bCont = true;
                    uint iFace = 0;
                    // Interfaces are enumerated by index from 0 until SetupDiEnumDeviceInterfaces
                    // returns false. iFace still rises when an interface is skipped.
                    while (bCont)
                    {
                        SP_DEVICE_INTERFACE_DATA interfaceData = new SP_DEVICE_INTERFACE_DATA();
                        interfaceData.cbSize = Marshal.SizeOf(interfaceData);
                        bCont = SetupAPI.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero,
                            ref hidGuid, iFace, ref interfaceData);
                        if (bCont)
                        {
                            //拷贝设备的属性信息
                            SP_DEVINFO_DATA devInfo = new SP_DEVINFO_DATA();
                            devInfo.cbSize = Marshal.SizeOf(devInfo);

                            SP_DEVICE_INTERFACE_DETAIL_DATA interfaceDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
                            // cbSize has to be the native detail header size the API expects: 8 in
                            // a 64-bit process, otherwise 4 plus one character.
                            if (IntPtr.Size == 8)
                            {
                                interfaceDetailData.cbSize = 8;
                            }
                            else
                            {
                                interfaceDetailData.cbSize = 4 + Marshal.SystemDefaultCharSize;
                            }
                            uint nRequiredSize = 0;

                            // This fixed buffer size is handed to the detail call. If the call
                            // fails, the interface is skipped and nRequiredSize is not read.
                            const uint size = 256;
                            if (SetupAPI.SetupDiGetDeviceInterfaceDetail(
                                hDevInfo, ref interfaceData, ref interfaceDetailData, size,
                                out nRequiredSize, ref devInfo))
                            {
                                // The device is opened read/write with shared read/write access
                                // and OPEN_EXISTING. An invalid handle skips the device.
                                SafeFileHandle hidHandle = Native.CreateFile(interfaceDetailData.GetDevicePath(),
                                       GENERIC_READ | GENERIC_WRITE, EFileShare.Read | EFileShare.Write,
                                       IntPtr.Zero, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);// 获取对象句柄 

                                //获取HID参数
                                if (!hidHandle.IsInvalid)
                                {
                                    IntPtr pd = IntPtr.Zero;
                                    // HidP_GetCaps reads this preparsed data, which is freed after
                                    // classification whether or not the device matched.
                                    Hid.HidD_GetPreparsedData(hidHandle, ref pd);
                                    HIDP_CAPS caps = new HIDP_CAPS();
                                    Hid.HidP_GetCaps(pd, ref caps);
                                    // Only collections whose top-level UsagePage is 13 and Usage
                                    // is 4 are recorded; all others are passed over.
                                    if (caps.Usage == 4 && caps.UsagePage == 13)
                                    {

                                        short valueCapsLength = caps.NumberFeatureValueCaps;
                                        // The array is sized by the feature value cap count. With
                                        // zero caps, the fill call is skipped and the empty array
                                        // sends the device to Mouse.
                                        HIDP_VALUE_CAPS[] valueCaps = new HIDP_VALUE_CAPS[valueCapsLength];
                                        if (valueCapsLength > 0)
                                        {
                                            Hid.HidP_GetValueCaps(HIDP_REPORT_TYPE.HidP_Feature, valueCaps,
                                                ref valueCapsLength, pd);
                                        }
                                   
                                        // Example: a first feature value cap on page 13 gives
                                        // Touch, while a cap on another page, or no cap at all,
                                        // gives Mouse. Either way, the entry replaces any earlier
                                        // path of that type.
                                        if (valueCaps.Count() > 0 && valueCaps[0].UsagePage == 13)
                                        {
                                            touchDeviceList[TouchDeviceType.Touch] = interfaceDetailData.GetDevicePath();
                                        }
                                        else
                                        {
                                            touchDeviceList[TouchDeviceType.Mouse] = interfaceDetailData.GetDevicePath();
                                        }
                                    }
                                    Hid.HidD_FreePreparsedData(pd);
                                }
                            }
                        }
                        iFace++;
                    }
                }
            }
            catch (Exception e)
            {
                // Partial results are dropped, so callers get either the full scan or an empty
                // map.
                touchDeviceList.Clear();
                Logger.WriteLineError("Failed parse touch device.ex:{0}", e);
            }
            finally
            {
                // This runs after success, after an exception and with a zero handle alike.
                SetupAPI.SetupDiDestroyDeviceInfoList(hDevInfo);
            }
            return touchDeviceList;
        }

        /// <summary>
        /// Returns the value GetSystemMetrics reports for SM_MAXIMUMTOUCHES, unchanged.
        /// </summary>
        internal static int GetMAXIMUMTOUCHES()
        {
        
            return GetSystemMetrics(SM_MAXIMUMTOUCHES);
        }
    }
}
