/*
 * Declares P/Invoke entry points into the Windows hid.dll so managed code can work with HID
 * devices opened as SafeFileHandle. Through them it can fetch preparsed descriptor data, read the
 * capability tables in that data, exchange feature, input and output reports, and tune the
 * driver's input buffer queue. Every member is a static extern with SetLastError, so a failure can
 * be examined through Marshal.GetLastWin32Error straight after the call.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
    public class Hid
    {
        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);

        /// <summary>
        /// On success the pointer receives a block allocated by the driver. Release it with
        /// HidD_FreePreparsedData once the HidP_ calls that read it are finished.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetPreparsedData(SafeFileHandle hObject, ref IntPtr pPHIDP_PREPARSED_DATA);

        /// <summary>
        /// HidP_ functions return an NTSTATUS code rather than a bool. The ref length goes in as
        /// the array size and comes back as the number of entries filled.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        public static extern int HidP_GetButtonCaps(HIDP_REPORT_TYPE ReportType, [Out] [In] HIDP_BUTTON_CAPS[] ButtonCaps, ref int ButtonCapsLength, IntPtr pPHIDP_PREPARSED_DATA);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern int HidP_GetCaps(IntPtr pPHIDP_PREPARSED_DATA, ref HIDP_CAPS myPHIDP_CAPS);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern int HidP_GetValueCaps(HIDP_REPORT_TYPE reportType, [Out] [In] HIDP_VALUE_CAPS[] valueCaps,
                                                   ref short valueCapsLength, IntPtr preparsedData);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_FlushQueue(SafeFileHandle HidDeviceObject);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetAttributes(SafeFileHandle HidDeviceObject, ref HIDD_ATTRIBUTES Attributes);

        /// <summary>
        /// The first byte of the buffer is the report ID, and the length must cover the whole
        /// report including that byte.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetFeature(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetInputReport(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern void HidD_GetHidGuid(ref Guid HidGuid);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetNumInputBuffers(SafeFileHandle HidDeviceObject, ref int NumberBuffers);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_SetFeature(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_SetNumInputBuffers(SafeFileHandle HidDeviceObject, int NumberBuffers);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_SetOutputReport(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);
    }
}
