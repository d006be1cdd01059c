/*
 * Reads and changes monitor settings over DDC/CI. QueryMccsInfo fetches each monitor's
 * capabilities string, sets the backlight, gamma and auto-adjust flags by looking for the matching
 * VCP codes in it, and reads the firmware version; monitors lacking DDC/CI or named in the
 * configured ignore list are marked as supporting none of these. The setters and
 * InitializeBacklightValue each open a PhysicalMonitorHolder, which maps the monitor's bounds to a
 * physical monitor handle and destroys it on dispose, and send VCP reads or writes through Win32.
 * LogHelper turns Win32 and NTSTATUS codes into log text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Services.StorageVolumeService.Devices;
using Alsaren.Services.StorageVolumeService.Mccs.DataTypes;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Services.StorageVolumeService.Mccs
{
    /// <summary>
    /// The only shared state is the static ignore list; instances hold no fields, so any instance
    /// serves any monitor.
    /// </summary>
    public class MccsUtility
    {
        /// <summary>
        /// Section and key in the application settings that list the friendly names of monitors to
        /// skip.
        /// </summary>
        private const string MonitorsWithoutDdcciSectionKey = "MonitorsWithoutDDCCI";
        private const string MonitorsWithoutDdcciKey = "NoDDCCIMonitors";
        /// <summary>
        /// Capability-string reads are tried up to this many times before giving up.
        /// </summary>
        private const int MaxQueryTimes = 3;
        /// <summary>
        /// CheckCapabilityFromString matches these codes as two-digit hex, so 16 is looked for as
        /// "10", 114 as "72" and 30 as "1E".
        /// </summary>
        private const uint LuminanceVcpCode = 16;
        private const uint GammaVcpCode = 114;
        private const uint AutoConfigVcpCode = 30;
        private const uint FirmwareVersionVcpCode = 201;
        private const uint AutoAdjustValue = 1;
        /// <summary>
        /// Added before writing so callers can pass signed gamma values, e.g. 0 becomes 5 and 2
        /// becomes 7.
        /// </summary>
        private const uint GammaBias = 5;
        /// <summary>
        /// Lazy cache filled by the first IgnoreMonitors call and never refreshed.
        /// </summary>
        private static IList<string> _igoreMonitorList;
        /// <summary>
        /// Gates the diagnostic WriteLineInfoIf calls; while false they log nothing.
        /// </summary>
        private static readonly bool InDebug = false;

        /// <summary>
        /// 查询显示端信息，必须在shutdown之前调用一次，否则无法读取亮度信息
        /// </summary>
        public void QueryMccsInfo(bool reDetect = false)
        {
            // Primary and secondary are queried in turn; a null monitor is skipped by the private
            // overload.
            QueryMccsInfo(MonitorConfiguration.PrimaryMonitor, reDetect);
            QueryMccsInfo(MonitorConfiguration.SecondaryMonitor, reDetect);
        }
        /// <summary>
        /// After the first call the cached list is returned, so later config changes are not seen;
        /// a value that does not parse as an EnumMeta with values yields an empty list.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static IList<string> IgnoreMonitors()
        {
            if (_igoreMonitorList != null)
                return _igoreMonitorList;
            var tempList = new List<string>();
            var configValue = Infrastructure.ResourceManager.AppSettings(
                MonitorsWithoutDdcciSectionKey, MonitorsWithoutDdcciKey, "");
            var paramMetaSection = ParamMetaSection.CreateMeta(configValue) as EnumMeta;
            if (paramMetaSection != null && paramMetaSection.Values != null)
            {
                tempList.AddRange(paramMetaSection.Values);
            }
            _igoreMonitorList = tempList;
            return _igoreMonitorList;
        }

        /// <summary>
        /// If all MaxQueryTimes reads return an empty capabilities string, the support flags and
        /// FirmwareVersion keep their previous values.
        /// </summary>
        private static void QueryMccsInfo(MonitorInfo monitor, bool reDetect = false)
        {
            if (monitor == null)
            {
                return;
            }
            // Matched by exact FriendlyName; such monitors get every flag false and
            // FirmwareVersion -1 without any DDC/CI traffic.
            if (!monitor.IsSupportDDCCI ||
                IgnoreMonitors().Contains(monitor.FriendlyName))
            {
                monitor.IsSupportBacklight = false;
                monitor.IsSupportAutoAdjust = false;
                monitor.IsSupportGamma = false;
                monitor.FirmwareVersion = -1;
                Logger.ForceWriteLine(
                    "Use monitor {0} {1}, will not read DDCCI", monitor.FriendlyName, monitor.MonitorId);
                return;
            }
            var displayCapabilitiesString = string.Empty;
            //读取能力信息
            using (var holder = new PhysicalMonitorHolder(monitor))
            {
                var physicalMonitor = holder.PhysicalMonitor;

                if (reDetect)
                {
                    displayCapabilitiesString = string.Empty;
                }

                // The string is re-read only while still empty; the first non-empty one sets the
                // flags and ends the loop.
                for (var i = 0; i < MaxQueryTimes; i++)
                {
                    if (i != 0)
                    {
                        Logger.ForceWriteLine("{0} doesn't support DDCCI? Try to query again.", monitor.Name);
                    }
                    if (string.IsNullOrEmpty(displayCapabilitiesString))
                    {
                        displayCapabilitiesString =
                            GetDisplayCapabilitiesString(physicalMonitor);
                    }
                    if (!string.IsNullOrEmpty(displayCapabilitiesString))
                    {
                        monitor.IsSupportBacklight =
                            CheckCapabilityFromString(displayCapabilitiesString,
                                                      LuminanceVcpCode);
                        monitor.IsSupportGamma =
    CheckCapabilityFromString(displayCapabilitiesString,
                              GammaVcpCode);
                        monitor.IsSupportAutoAdjust = CheckCapabilityFromString(displayCapabilitiesString,
                                                               AutoConfigVcpCode);
                        Logger.ForceWriteLine("Monitor {0}, IsSupportAutoAdjust {1}", monitor.Name,
                            monitor.IsSupportAutoAdjust);
                        uint currentValue = 0;
                        uint maxValue = 0;
                        // Firmware version comes from VCP 201 as a momentary value; a non-zero
                        // status from the gdi32 call counts as failure and gives -1.
                        var result = Win32.DDCCIGetVCPFeature(physicalMonitor, FirmwareVersionVcpCode,
                            MonitorVcpCodeType.Momentary, ref currentValue, ref maxValue);
                        // Captured right after the call, before logging can overwrite the thread's
                        // last error.
                        var error = Marshal.GetLastWin32Error();
                        Logger.ForceWriteLine("Read monitor firmware version  monitor :{0} version: {1}", monitor.Name,
                            currentValue);
                        if (result != 0)
                        {
                            var errorMessage = string.Format("GetFirmwareVersion, DDCCIGetVCPFeature,Win32Error: {0}", LogHelper.FormatWin32ErrorCode(error));
                            Logger.WriteLineError(errorMessage);
                            monitor.FirmwareVersion = -1;
                        }
                        else
                        {
                            monitor.FirmwareVersion = (int)currentValue;
                        }
                        break;
                    }
                    // SpinWait(500) busy-spins 500 iterations rather than sleeping 500 ms, so
                    // retries follow almost at once.
                    Thread.SpinWait(500);
                }
            }
        }

        /// <summary>
        /// Writes AutoAdjustValue (1) to the auto-setup code; returns false for a null monitor or a
        /// failed write.
        /// </summary>
        public bool AutoAdjst(MonitorInfo monitor)
        {
            if (monitor == null)
            {
                return false;
            }
            using (var holder = new PhysicalMonitorHolder(monitor))
            {
                var physicalMonitor = holder.PhysicalMonitor;
                return SetAutoConfig(physicalMonitor, AutoAdjustValue);
            }
        }

        private bool SetAutoConfig(IntPtr physicalMonitor, uint value)
        {
            // The dxva2 setter returns bool, unlike the gdi32 DDC/CI calls whose status is 0 on
            // success.
            var b = Win32.SetVCPFeature(physicalMonitor, AutoConfigVcpCode, value);
            var error = Marshal.GetLastWin32Error();
            if (!b)
            {
                var errorMessage = string.Format("SetAutoConfig, Win32Error: {0}", LogHelper.FormatWin32ErrorCode(error));
                Logger.WriteLineError(errorMessage);
            }
            Logger.ForceWriteLine("SetAutoConfig status {0}", b);
            return b;
        }

        public bool SetBacklightValue(MonitorInfo monitor, double value)
        {
            if (monitor == null)
            {
                return false;
            }
            using (var holder = new PhysicalMonitorHolder(monitor))
            {
                var physicalMonitor = holder.PhysicalMonitor;
                // The double is truncated when cast, e.g. 49.9 is sent as 49.
                return SetBrightness(physicalMonitor, (uint)value);
            }
        }

        /// <summary>
        /// The bias is added before the uint cast truncates, e.g. 2.2 is sent as 7.
        /// </summary>
        public bool SetGama(MonitorInfo monitor, double value)
        {
            if (monitor == null)
            {
                return false;
            }
            using (var holder = new PhysicalMonitorHolder(monitor))
            {
                var physicalMonitor = holder.PhysicalMonitor;
                //-5 在mccs里面是0，0表示禁用
                return SetGamma(physicalMonitor, (uint)(value + GammaBias));
            }
        }
        #region MCCS API
        //查询字符串长度
        private static string GetDisplayCapabilitiesString(IntPtr pMonitor)
        {
            uint pdwLength = 0;
            //MCCS_VER2
            uint resultLength = Win32.DDCCIGetCapabilitiesStringLength(pMonitor, ref pdwLength);
            var error = Marshal.GetLastWin32Error();
            // Zero length means the monitor returned no capabilities; both failure paths return an
            // empty string, which the caller treats as a cue to retry.
            if (0 != pdwLength) //收到数据
            {
                // One extra character for the terminating null, and that capacity is passed as the
                // buffer size.
                var pszASCIICapabilitiesString = new StringBuilder(int.Parse(pdwLength.ToString()) + 1);
                //MCCS_VER2
                resultLength = Win32.DDCCIGetCapabilitiesString(pMonitor, pszASCIICapabilitiesString, (uint)pszASCIICapabilitiesString.Capacity);
                error = Marshal.GetLastWin32Error();
                var capabilitiesString = pszASCIICapabilitiesString.ToString();
                if (!string.IsNullOrEmpty(capabilitiesString))
                {
                    return capabilitiesString;
                }
                Logger.WriteLineInfoIf(InDebug,
                                       string.Format("DDCCIGetCapabilitiesString, NTSTATUS: {0} or CapabilitiesRequestAndCapabilitiesReply, Win32Error: {1}", LogHelper.FormatNtStatusErrorCode(resultLength), LogHelper.FormatWin32ErrorCode(error)));
            }
            else
            {
                Logger.WriteLineInfoIf(InDebug,
                                       string.Format("DDCCIGetCapabilitiesStringLength, NTSTATUS: {0} or GetCapabilitiesStringLength, Win32Error: {1}", LogHelper.FormatNtStatusErrorCode(resultLength), LogHelper.FormatWin32ErrorCode(error)));
            }
            return string.Empty;
        }

        /// <summary>
        /// Searches case-insensitively for the code's two-digit hex form in the vcp section; e.g.
        /// in "vcp(10 12 72)" code 114 gives "72", found at index 10, so true.
        /// </summary>
        private static bool CheckCapabilityFromString(string capabilitiesString, uint ddcciMccsCode)
        {
            var vcpSubString = GetVcpSubString(capabilitiesString);
            if (string.IsNullOrEmpty(vcpSubString))
                return false;
            return vcpSubString.IndexOf(ddcciMccsCode.ToString("X2"), StringComparison.OrdinalIgnoreCase) > 0;
        }

        /// <summary>
        /// Returns the text from the first "vcp" to the end; no "vcp", or one at index 0, gives an
        /// empty string.
        /// </summary>
        private static string GetVcpSubString(string capabilitiesString)
        {
            var index = capabilitiesString.IndexOf("vcp", StringComparison.OrdinalIgnoreCase);
            return index <= 0 ? string.Empty : capabilitiesString.Substring(index);
        }

        /// <summary>
        /// Runs a full DDC/CI query first, so the flag reflects the monitor's latest answer.
        /// </summary>
        public static bool SupportGammaCapability(MonitorInfo monitor)
        {
            QueryMccsInfo(monitor, false);
            return monitor.IsSupportGamma;
        }

        /// <summary>
        /// Exceptions here are logged and leave BackLightValue unchanged.
        /// </summary>
        public void InitializeBacklightValue(MonitorInfo monitor)
        {
            if (monitor == null)
            {
                return;
            }
            try
            {
                // Stays all zero if GetBrightness throws, because the array is then never
                // replaced.
                var values = new uint[3];
                using (var holder = new PhysicalMonitorHolder(monitor))
                {
                    var physicalMonitor = holder.PhysicalMonitor;
                    GetBrightness(physicalMonitor, ref values);
                }
                var currentValue = values[1];
                // With BacklightValueInReverse set, the primary monitor's value is mirrored
                // against the maximum, e.g. max 100 and current 30 gives 70.
                if (Infrastructure.ResourceManager.GetValue<bool>("MccsConfig", "BacklightValueInReverse", false) &&
                    monitor == MonitorConfiguration.PrimaryMonitor)
                {
                    currentValue = values[2] - values[1];
                }
                // values[0] is always 0, since GetBrightness reads no minimum.
                monitor.BackLightValue = new MonitorBackLightValue((int)values[0], (int)currentValue,
                    (int)values[2], GetDefalutBackLight(monitor));
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Exception when InitializeBacklightValue, detail {0}", ex);
            }
        }

        /// <summary>
        /// Monitors other than the primary and secondary get int.MinValue as their default.
        /// </summary>
        private int GetDefalutBackLight(MonitorInfo monitor)
        {
            if (monitor == MonitorConfiguration.PrimaryMonitor)
            {
                return MonitorBacklightHelper.Instance.PrimaryMonitorBacklight.DefaultValue;
            }
            if (monitor == MonitorConfiguration.SecondaryMonitor)
            {
                return MonitorBacklightHelper.Instance.SecondaryMonitorBacklight.DefaultValue;
            }
            return int.MinValue;
        }

        /// <summary>
        /// The array is replaced as {0, current, max} even when the status is non-zero, after
        /// logging the error.
        /// </summary>
        private static void GetBrightness(IntPtr physicalMonitor, ref uint[] values)
        {
            try
            {
                uint minValue = 0;
                uint currentValue = 0;
                uint maxValue = 0;
                var result = Win32.DDCCIGetVCPFeature(physicalMonitor, LuminanceVcpCode,
                    MonitorVcpCodeType.Momentary, ref currentValue, ref maxValue);
                var error = Marshal.GetLastWin32Error();
                if (result != 0)
                {
                    var errorMessage = string.Format("GetBrightness, Win32Error: {0}", LogHelper.FormatWin32ErrorCode(error));
                    Logger.WriteLineError(errorMessage);
                }
                values = new[] { minValue, currentValue, maxValue };
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Exception when GetBrightness, detail {0}", ex);
            }
        }

        /// <summary>
        /// The write is followed by DDCCISaveCurrentSettings; either step failing returns false, so
        /// true means the value was both set and saved.
        /// </summary>
        private bool SetBrightness(IntPtr physicalMonitor, uint value)
        {
            try
            {
                var b = Win32.SetVCPFeature(physicalMonitor, LuminanceVcpCode, value);
                var error = Marshal.GetLastWin32Error();
                if (!b)
                {
                    var errorMessage = string.Format("SetBrightness,SetVCPFeature, Win32Error: {0}", LogHelper.FormatWin32ErrorCode(error));
                    Logger.WriteLineError(errorMessage);
                    return false;
                }
                var result = Win32.DDCCISaveCurrentSettings(physicalMonitor);
                error = Marshal.GetLastWin32Error();
                if (result != 0)
                {
                    var errorMessage = string.Format("SetBrightness,DDCCISaveCurrentSettings, Win32Error: {0}", LogHelper.FormatWin32ErrorCode(error));
                    Logger.WriteLineError(errorMessage);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Exception when SetBrightness, detail {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Unlike SetBrightness, the gamma write is not followed by a save call.
        /// </summary>
        private bool SetGamma(IntPtr physicalMonitor, uint value)
        {
            try
            {
                var b = Win32.SetVCPFeature(physicalMonitor, GammaVcpCode, value);
                var error = Marshal.GetLastWin32Error();
                if (!b)
                {
                    var errorMessage = string.Format("SetGamma, Win32Error: {0}", LogHelper.FormatWin32ErrorCode(error));
                    Logger.WriteLineError(errorMessage);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Exception when SetGamma, detail {0}", ex);
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Holds one physical monitor handle for the length of a using block; the constructor
        /// resolves it from the monitor's bounds and Dispose destroys it.
        /// </summary>
        private class PhysicalMonitorHolder : IDisposable
        {
            private readonly IntPtr _physicalMonitor;
            public IntPtr PhysicalMonitor
            {
                get { return _physicalMonitor; }
            }

            /// <summary>
            /// Probes 100 pixels right of and below the top-left corner so the point lies inside
            /// the monitor, e.g. bounds at (1920, 0) probe (2020, 100); the Null flag makes the
            /// result zero when no monitor covers the point.
            /// </summary>
            private static IntPtr GetLogicalMonitor(int x, int y)
            {
                var screenPoint = new Point(x, y);
                screenPoint.X += 100;
                screenPoint.Y += 100;
                var hMonitor = Win32.MonitorFromPoint(screenPoint, MonitorDefaultToFlags.Null);
                var error = Marshal.GetLastWin32Error();
                if (IntPtr.Zero == hMonitor)
                {
                    Logger.WriteLineInfoIf(InDebug, string.Format("MonitorFromPoint, Win32Error: {0}", LogHelper.FormatWin32ErrorCode(error)));
                }
                return hMonitor;
            }

            private IntPtr GetPhysicalMonitor(IntPtr lMonitor)
            {
                var physicalMonitors = GetPhysicalMonitors(lMonitor);
                if (physicalMonitors == null)
                    return IntPtr.Zero;
                // Only the first physical monitor behind the logical one is used.
                var physicalMonitor = physicalMonitors[0].PhysicalMonitorPtr;
                Logger.WriteLineInfoIf(InDebug,
                                       string.Format(
                                           "pMonitor 0x{0}",
                                           physicalMonitor.ToString("X8")));
                return physicalMonitor;
            }

            private static PhysicalMonitor[] GetPhysicalMonitors(IntPtr lMonitor)
            {
                uint pdwPhysicalMonitorArraySize = 0;
                var result = Win32.GetNumberOfPhysicalMonitorsFromHMONITOR(lMonitor, ref pdwPhysicalMonitorArraySize);
                var error = Marshal.GetLastWin32Error();
                // The array is sized from the count call; a zero count or a failed fill returns
                // null.
                if (0 != pdwPhysicalMonitorArraySize)
                {
                    var physicalMonitorArray = new PhysicalMonitor[pdwPhysicalMonitorArraySize];
                    var success = Win32.GetPhysicalMonitorsFromHMONITOR(lMonitor, pdwPhysicalMonitorArraySize, physicalMonitorArray);
                    error = Marshal.GetLastWin32Error();
                    if (success)
                    {
                        physicalMonitorArray.ToList()
                        .ForEach(monitor =>
                                 Logger.WriteLineInfoIf(InDebug, monitor.PhysicalMonitorDescription));
                        return physicalMonitorArray;
                    }
                    Logger.WriteLineInfoIf(InDebug,
                                           string.Format("GetPhysicalMonitorsFromHMONITOR, Win32Error: {0}", LogHelper.FormatWin32ErrorCode(error)));
                }
                else
                {
                    Logger.WriteLineInfoIf(InDebug,
                                           string.Format("GetNumberOfPhysicalMonitorsFromHMONITOR, Win32Error: {0}", LogHelper.FormatWin32ErrorCode(error)));
                }
                return null;
            }

            public PhysicalMonitorHolder(MonitorInfo monitor)
            {
                var bounds = monitor.Bounds;
                var lMonitor = GetLogicalMonitor(bounds.X, bounds.Y);
                // If no logical monitor is found, PhysicalMonitor stays IntPtr.Zero and the VCP
                // calls receive that handle.
                if (IntPtr.Zero != lMonitor)
                {
                    _physicalMonitor = GetPhysicalMonitor(lMonitor);
                }
            }
            public void Dispose()
            {
                Win32.DestroyPhysicalMonitor(_physicalMonitor);
            }
        }
    }

    class LogHelper
    {
        /// <summary>
        /// 将Win32的错误格式化成系统文本.
        /// </summary>
        /// <param name="win32ErrorCode">错误码.</param>
        /// <returns>格式化过后的错误文本.</returns>
        public static string FormatWin32ErrorCode(int win32ErrorCode)
        {
            // Win32Exception looks up the system message text for the code.
            var error = new Win32Exception(win32ErrorCode);
            var win32ErrorString = error.Message;
            return win32ErrorString;
        }

        public static string FormatNtStatusErrorCode(uint ntStatus)
        {
            try
            {
                var msgbf = IntPtr.Zero;
                // NTSTATUS texts live in ntdll's message table, so the module is loaded and passed
                // as the source with FromHModule.
                var ntdllLibrary = Win32.LoadLibrary("NTDLL.DLL");

                // With AllocateBuffer the system allocates msgbf and the call returns the
                // character count; 0 means failure.
                var count = Win32.FormatMessage(FormatMessageFlags.AllocateBuffer
                       | FormatMessageFlags.IgnoreInserts | FormatMessageFlags.FromSystem | FormatMessageFlags.FromHModule,
                        ntdllLibrary, ntStatus, 0, ref msgbf, 0, IntPtr.Zero);
                if (0 == count)
                {
                    var err = Marshal.GetLastWin32Error();
                    return "Unable to get error code string from System.( " + FormatWin32ErrorCode(err) + ")";
                }
                //返回信息
                var ret = Marshal.PtrToStringAnsi(msgbf);
                // The system-allocated buffer is released with LocalFree after the text is copied.
                Win32.LocalFree(msgbf);
                Win32.FreeLibrary(ntdllLibrary);
                return ret;
            }
            catch (Exception ex)
            {
                return "Unable to get error code string from System -> " + ex;
            }
        }
    }
}
