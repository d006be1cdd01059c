/*
 * Keeps one native smart-fan configuration struct per fan and exposes the system fan's PWM as a
 * setting. The constructor first sizes and allocates the three structs, then fills each one from
 * the native library when a capability query reports that fan. SetSystemFanPwm edits the cached
 * system-fan struct and writes the whole struct back. GetSystemFanPwm returns only the cached
 * value and makes no native call.
 */
using System;
using System.Runtime.InteropServices;
using Alsaren.Infrastructure;

namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    internal class FanManager
    {
        /// <summary>
        /// The values also serve as indices into _gdwaConfig; Total is the array length, not a fan.
        /// </summary>
        private enum FanType : uint
        {
            Cpu = 0,
            System = 1,
            Third = 2,
            Total = 3,
        }
        
        /// <summary>
        /// Indexed by FanType. A fan whose capability status is not 1 keeps the empty struct
        /// created in InitFanConfigs.
        /// </summary>
        private SusiEcSmartFan.Susifanconfig[] _gdwaConfig;

        private bool _debug = false;
        /// <summary>
        /// The order matters: the array must exist, with DwSize set, before InitFanData passes its
        /// elements by ref to native code.
        /// </summary>
        public FanManager()
        {
            InitFanConfigs();
            InitFanData();
        }

        private void InitFanConfigs()
        {
            try
            {
                uint dwTotalFans = (uint)FanType.Total;
                _gdwaConfig = new SusiEcSmartFan.Susifanconfig[dwTotalFans];
                for (uint i = 0; i < dwTotalFans; i++)
                {
                    // Each struct stores its own marshaled size in DwSize before it is handed to
                    // native code.
                    _gdwaConfig[i].DwSize = (uint)Marshal.SizeOf(new SusiEcSmartFan.Susifanconfig());
                    _gdwaConfig[i].SafConfig = new SusiEcSmartFan.Susiautofanconfig();
                }
            }
            catch (System.Exception e)
            {
                Logger.WriteLineInfoIf(_debug,
                    e.Message + "\r\n\r\n" + e.StackTrace
                    );
            }
        }

        private void InitFanData()
        {
            try
            {
                uint status = 0;
                // The status must come back as exactly 1 for the fan's config to be read; the same
                // status variable is reused for all three queries.
                SusiEcHwMonitor.EApiHWMGetCaps(0x22000, ref status);
                if (status.Equals(1u))
                {
                    //CPU FAN
                    uint dwCpuFanId = (uint) FanType.Cpu;
                    // Passed by ref so the native call fills the array element itself rather than
                    // a copy.
                    uint retVal = SusiEcSmartFan.EApiSusiFanGetConfigStruct(dwCpuFanId, ref _gdwaConfig[dwCpuFanId]);
                    if (retVal != 0)
                    {
                        Logger.WriteLineInfoIf(_debug, "Get CPU Fan failed.");
                    }
                }
                //System FAN
                SusiEcHwMonitor.EApiHWMGetCaps(0x22001, ref status);
                if (status.Equals(1u))
                {
                    uint dwSystemFanId = (uint) FanType.System;
                    uint retVal = SusiEcSmartFan.EApiSusiFanGetConfigStruct(dwSystemFanId, ref _gdwaConfig[dwSystemFanId]);
                    if (retVal != 0)
                    {
                        Logger.WriteLineInfoIf(_debug, "Get System Fan failed.");
                    }
                }

                //3rd FAN
                SusiEcHwMonitor.EApiHWMGetCaps(0x22002, ref status);
                if (status.Equals(1u))
                {

                    uint dw3rdFanId = (uint) FanType.Third;
                    uint retVal = SusiEcSmartFan.EApiSusiFanGetConfigStruct(dw3rdFanId, ref _gdwaConfig[dw3rdFanId]);
                    if (retVal != 0)
                    {
                        Logger.WriteLineInfoIf(_debug, "Get Third Fan failed.");
                    }
                }
            }
            catch (System.DllNotFoundException e)
            {
                Logger.WriteLineInfoIf(_debug,"DllNotFoundException: " + e.Message);
            }
            catch (System.EntryPointNotFoundException e)
            {
                Logger.WriteLineInfoIf(_debug,"EntryPointNotFoundException: " + e.Message);
            }
            catch (System.Exception e)
            {
                Logger.WriteLineInfoIf(_debug,
                    e.Message + "\r\n\r\n" + e.StackTrace
                    );
            }
        }

        /// <summary>
        /// The cached struct is changed before the native write. GetSystemFanPwm therefore reports
        /// the requested value even when the write returns an error or throws.
        /// </summary>
        internal bool SetSystemFanPwm(double value)
        {
            try
            {
                var systemFanId = (uint) FanType.System;
                _gdwaConfig[systemFanId].DwMode = 2;
                // The value is rounded to the nearest integer with halves to even, so 42.5 becomes
                // 42. A negative value throws OverflowException, which is caught below, and the
                // method returns false.
                _gdwaConfig[systemFanId].DwPwm = System.Convert.ToUInt32(value);
                // The whole struct is written back, including the config read at construction, so
                // only the mode and PWM fields differ from what was read.
                uint retVal = SusiEcSmartFan.EApiSusiFanSetConfigStruct(systemFanId, ref _gdwaConfig[systemFanId]);
                if (retVal != 0)
                {
                    Logger.WriteLineInfoIf(_debug, "SetSystemFanPwm() fail!");
                    Logger.WriteLineInfoIf(_debug, "SetSystemFanPwm() fail! Error Code=0x" + System.Convert.ToString(retVal, 16));
                    return false;
                }
                return true;
            }
            catch (System.DllNotFoundException e)
            {
                Logger.WriteLineInfoIf(_debug, "DllNotFoundException: " + e.Message);
            }
            catch (System.EntryPointNotFoundException e)
            {
                Logger.WriteLineInfoIf(_debug, "EntryPointNotFoundException: " + e.Message);
            }
            catch (System.Exception e)
            {
                Logger.WriteLineInfoIf(_debug,
                    e.Message + "\r\n\r\n" + e.StackTrace
                    );
            }
            return false;
        }

        /// <summary>
        /// Returns the PWM read at construction, or the value last stored by SetSystemFanPwm.
        /// </summary>
        internal double GetSystemFanPwm()
        {
            var systemFanId = (uint) FanType.System;
            var readedpwm = _gdwaConfig[systemFanId].DwPwm;
            return readedpwm;
        }
    }
}
