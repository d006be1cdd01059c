using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using System.Collections.Generic;

namespace UtilityService
{
    /// <summary>
    /// We need this BenchmarkMode to expose for working with generic interfce
    /// IBackEndCommunicationController
    /// </summary>
    public enum BenchmarkMode
    {
        /// <summary>
        /// Off must stay 0 so that a default-initialised value means no benchmark.
        /// </summary>
        Off=0,
        RFSpeed,
        RawPCIE,
        DDR,
    }

    /// <summary>
    /// NA = 0 is the default when the CPU is unrecognised.
    /// </summary>
    public enum IntelCpuVersion
    {
        NA = 0,
        ConsoleL3,
        ConsoleL4,
        ConsoleL6,
        ConsoleNew,
        PortableL4,
        PortableL6,
    }

    public interface IBackEndCommunicationController
    {
        void EnableBackendCommunication();
        void DisableBackendCommunication();
    }
    public interface IHostManager
    {
        /// <summary>
        /// False when no scanner hardware is present; the version properties below depend on it.
        /// </summary>
        bool HardwareDetected { get; }

        /// <summary>
        /// Returns a value indicating whether soft might restart because of backup or script
        /// </summary>
        bool CanRestartSoftware { get; }

        // return Major.Minor.Revision
        System.Version KzFirmwareVersion{ get; }

        /// <summary>
        /// the version of kz firemware
        /// if kz is null or upgrading, return -1, otherwise return real value
        /// </summary>
        double KzFirmwareVersionSmall { get; }
        
        System.Version McuVersion { get; }

        System.Version TtFirmwareVersion { get; }

        string KzIpn { get; }

        /// <summary>
        /// Settable at run time; BenchMarkRaised notifies listeners.
        /// </summary>
        BenchmarkMode BenchMarkMode { get; set; }

        /// <summary>
        /// Maximum depth used while a benchmark runs.
        /// </summary>
        float BenchmarkMaxDepth { get; set; }

        /// <summary>
        /// Run script scriptName with parameters scriptParameters, the script file should end with ".bat"
        /// </summary>
        /// <param name="scriptName">script file name, the script file should end with ".bat"</param>
        /// <param name="scriptParameter">script parameter, if there are many parameters, separate them by ' '</param>
        void RunScript(string scriptName, string scriptParameter="");

        /// <summary>
        /// Print script contents.
        /// </summary>
        /// <param name="scriptName">script file name, the script file should end with ".bat"</param>
        /// <param name="scriptParameter">script parameter, if there are many parameters, separate them by ' '</param>
        string PrintRunScript(string scriptName, string scriptParameter);

        /// <summary>
        /// Shutdown the running application.
        /// </summary>
        void ShutdownApp();

        /// <summary>
        /// Return the power DCDC version, DCDC version is based on this verion
        /// for parameters stored in ffu and flash.
        /// </summary>
        int PowerVersion { get; }//old

        /// <summary>
        /// Return the power DCDC version is valid, the version is valid if version
        /// higher than 3.
        /// </summary>
        bool IsValidPowerVersion { get; }

        /// <summary>
        /// Get the main monitor version.
        /// </summary>
        int MainMonitorVersion { get; }

        /// <summary>
        /// Return whether monitor use plain gamma curve.
        /// There are three version of main monitor.
        /// 1. Version number is above 2000 but less than 5000, in this case, monitor use NEC monitor,
        /// 2 .Version number is above 5000 which means NO PLAIN GAMMA, in this case, monitor would use Imux monitor
        /// 3. Version number equal to 4096 which means Legacy AUO Monitor
        /// </summary>
        bool MainMonitorUsePlainGamma { get; }

        /// <summary>
        /// Return whether software should support golden sample gamma curve,
        /// if true, software should display the Golden Sample Gamma curve for users,
        /// the golden sample gamma curve is the first gamma curve in Gamma curve list.
        /// </summary>
        bool MainMonitorSupportGoldenSampleGamma { get; }

        /// <summary>
        /// Return the golden sample gamma index, the index is used to map the gamma curve,
        /// mainAppData.ColorGraymapList[index] will return the golden sample gamma identity.
        /// 2011 return 0 (first),
        /// 2300 return -1 (none),
        /// others return 1 (second)
        /// </summary>
        int GetGoldenSampleGammaIndex();

        /// <summary>
        /// Find the min fw version that support the color temperature with the passed in index.
        /// </summary>
        int FindMinFirmwareRevByColorTempIndex(int colorTempIndex);

        /// <summary>
        /// Return whether the monitor support DR param editing. For the special monitor that does not support DR param editing,
        /// return False and then show reboot prompt.
        /// </summary>
        bool MonitorAllowDR { get; }

        /// <summary>
        /// Dump the pcie status error. If it is notified, it should clear the flag also.
        /// </summary>
        bool DumpPCIEStatus(bool isNotify);

        /// <summary>
        /// Return whether the heap info could be dumped
        /// </summary>
        bool CanDumpPCIEStatus { get; }

        /// <summary>
        /// Return true if need notify, false no need notify
        /// </summary>
        bool PCIELinkStatusError { get; }

        /// <summary>
        /// Return whether need delay after send command CMD5.
        /// P version need delay at least 110ms after send command CMD5.
        /// </summary>
        bool Cmd5NeedDelay { get; }

        /// <summary>
        /// Checks whether CW can run for the given probe and application pair.
        /// </summary>
        bool CanRunCW(string probeName, string appName);
        
        /// <summary>
        /// Return whether cwd hardware is detected, true is detected, 
        /// </summary>
        bool CWDHardwareDetected { get; }

        /// <summary>
        /// Whether it is OS for Win10
        /// </summary>
        bool IsWindows10 { get; }

        /// <summary>
        /// return DCDC version
        /// </summary>
        System.Version DCDCVersion {get;} // new DCDC

        /// <summary>
        /// return FSB version
        /// </summary>
        System.Version FSBVersion { get; }


        /// <summary>
        /// Return whether machine support new HQ
        /// </summary>
        bool MachineSupportNewHQ { get; }

        /// <summary>
        /// return VGP920B version
        /// </summary>
        int LPFirmwareVersion { get; }

        /// <summary>
        /// Return HV version
        /// </summary>
        System.Version HVVersion { get; }

        /// <summary>
        /// Return HV related part number
        /// </summary>
        string HVPwaNum { get; }

        /// <summary>
        /// Return factory mode status
        /// </summary>
        bool FactoryMode { get; }

        /// <summary>
        /// Return whether temperature sensor enabled by SW option
        /// </summary>
        bool CanUseTemperatureSensor { get; }

		/// <summary>
		/// Return whether TEE enabled by SW option
		/// </summary>
		bool CanUseTee { get; }

		/// <summary>
		/// Return whether software option D26C Probe enabled
		/// </summary>
		bool CanUseD26CProbe { get; }

        /// <summary>
        /// Return whether software option A26D Probe enabled
        /// </summary>
        bool CanUseA26DProbe { get; }
        
        /// <summary>
        /// Return whether staffware need for shutdown for some operation e.g. change TEE
        /// </summary>
        bool NeedShutdownForChange { get; }
        
        /// <summary>
        /// is app terminating
        /// </summary>
        bool IsAppTerminating { get; }

        /// <summary>
        /// Check if dump system event logs
        /// </summary>
        string[] DumpSystemEventLogs(System.DateTime utcFrom, System.DateTime utcTo);

        /// <summary>
        /// Get the CPU ID, in a RV64 encoded string
        /// </summary>
        string GetCpuId();

		/// <summary>
        /// Get the software version in XX.XX.XX format
        /// </summary>
        /// <returns>software version</returns>
        string GetSoftwareVersion();

        /// <summary>
        /// Get product info.
        /// </summary>
        string GetProductInfo();

        /// <summary>
        /// Get disk serial numbers
        /// </summary>
        List<string> DiskSerialNumbers { get; }

        /// <summary>
        /// Get or set protection status
        /// </summary>
        ProtectionStatusEnum ProtectionStatus { get; set; }

        /// <summary>
        /// Raised when the software exits.
        /// </summary>
        event System.EventHandler SoftwareExit;

        /// <summary>
        /// Bench mark raised.
        /// </summary>
        event System.EventHandler BenchMarkRaised;

        /// <summary>
        /// Get whether main window loaded
        /// </summary>
        bool MainWindowLoad { get; set; }

        /// <summary>
        /// A method rather than a property, so each call may query the hardware.
        /// </summary>
        bool IsXARMPlatformDetected();

        /// <summary>
        /// Set by callers while a PCIe or RF speed test is running.
        /// </summary>
        bool IsPciOrRfSpeedTesting { get; set; }

        /// <summary>
        /// Re-evaluates TEE availability, which CanUseTee reports.
        /// </summary>
        void UpdateTeeAvailibity();
    }
}
