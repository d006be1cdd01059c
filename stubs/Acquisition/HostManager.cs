using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;

namespace UtilityService
{
    /// <summary>
    /// Stands in for the machine's host (the boards, their firmware and the host program's
    /// scripts), which is not in the sources. No hardware is found: no firmware, power or monitor
    /// version, no CW board, no software option of the hardware; the program cannot restart
    /// itself. Scripts are run from the program's folder where they are there.
    /// </summary>
    public class HostManager : IHostManager
    {
        private BenchmarkMode _benchMarkMode;

        public event EventHandler SoftwareExit;

        public event EventHandler BenchMarkRaised;

        public bool HardwareDetected { get { return false; } }

        public bool CanRestartSoftware { get { return false; } }

        public Version KzFirmwareVersion { get { return null; } }

        public double KzFirmwareVersionSmall { get { return -1; } }

        public Version McuVersion { get { return null; } }

        public Version TtFirmwareVersion { get { return null; } }

        public string KzIpn { get { return null; } }

        public BenchmarkMode BenchMarkMode
        {
            get { return _benchMarkMode; }
            set
            {
                _benchMarkMode = value;
                var handler = BenchMarkRaised;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public float BenchmarkMaxDepth { get; set; }

        public int PowerVersion { get { return 0; } }

        public bool IsValidPowerVersion { get { return false; } }

        public int MainMonitorVersion { get { return 0; } }

        public bool MainMonitorUsePlainGamma { get { return false; } }

        public bool MainMonitorSupportGoldenSampleGamma { get { return false; } }

        public bool MonitorAllowDR { get { return true; } }

        public bool CanDumpPCIEStatus { get { return false; } }

        public bool PCIELinkStatusError { get { return false; } }

        public bool Cmd5NeedDelay { get { return false; } }

        public bool CWDHardwareDetected { get { return false; } }

        public bool IsWindows10 { get { return Environment.OSVersion.Version.Major >= 10; } }

        public Version DCDCVersion { get { return null; } }

        public Version FSBVersion { get { return null; } }

        public bool MachineSupportNewHQ { get { return false; } }

        public int LPFirmwareVersion { get { return -1; } }

        public Version HVVersion { get { return null; } }

        public string HVPwaNum { get { return null; } }

        public bool FactoryMode { get { return false; } }

        public bool CanUseTemperatureSensor { get { return false; } }

        public bool CanUseTee { get { return false; } }

        public bool CanUseD26CProbe { get { return false; } }

        public bool CanUseA26DProbe { get { return false; } }

        public bool NeedShutdownForChange { get { return false; } }

        public bool IsAppTerminating { get; private set; }

        public List<string> DiskSerialNumbers { get { return new List<string>(); } }

        public ProtectionStatusEnum ProtectionStatus { get; set; }

        public bool MainWindowLoad { get; set; }

        public bool IsPciOrRfSpeedTesting { get; set; }

        public void RunScript(string scriptName, string scriptParameter = "")
        {
            using (Start(scriptName, scriptParameter, false))
            {
            }
        }

        /// <summary>
        /// Runs the script and gives back what it printed (empty when it is not there).
        /// </summary>
        public string PrintRunScript(string scriptName, string scriptParameter)
        {
            using (var process = Start(scriptName, scriptParameter, true))
            {
                if (process == null)
                {
                    return string.Empty;
                }
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public void ShutdownApp()
        {
            IsAppTerminating = true;
            var handler = SoftwareExit;
            if (handler != null) handler(this, EventArgs.Empty);
            System.Windows.Application.Current.Shutdown();
        }

        public int GetGoldenSampleGammaIndex()
        {
            return -1;
        }

        public int FindMinFirmwareRevByColorTempIndex(int colorTempIndex)
        {
            return 0;
        }

        public bool DumpPCIEStatus(bool isNotify)
        {
            return false;
        }

        public bool CanRunCW(string probeName, string appName)
        {
            return false;
        }

        public string[] DumpSystemEventLogs(DateTime utcFrom, DateTime utcTo)
        {
            return new string[0];
        }

        public string GetCpuId()
        {
            return null;
        }

        public string GetSoftwareVersion()
        {
            var version = typeof(HostManager).Assembly.GetName().Version;
            return string.Format("{0:00}.{1:00}.{2:00}", version.Major, version.Minor, version.Build);
        }

        public string GetProductInfo()
        {
            return ResourceManager.AppSettings("Product", "AlsarenProduct", string.Empty);
        }

        public bool IsXARMPlatformDetected()
        {
            return false;
        }

        public void UpdateTeeAvailibity()
        {
        }

        /// <summary>
        /// Starts the script of the program's folder (.vbs through the script host, others through
        /// the command shell); null when it is not there.
        /// </summary>
        private static Process Start(string scriptName, string scriptParameter, bool readOutput)
        {
            var path = Path.Combine(ServiceManager.RootPath, scriptName);
            if (!File.Exists(path))
            {
                Logger.WriteLineWarning("Host script {0} not found", path);
                return null;
            }
            var isVbs = string.Equals(Path.GetExtension(path), ".vbs", StringComparison.OrdinalIgnoreCase);
            var info = new ProcessStartInfo(isVbs ? "cscript.exe" : "cmd.exe",
                isVbs ? string.Format("//nologo \"{0}\" {1}", path, scriptParameter) : string.Format("/c \"\"{0}\" {1}\"", path, scriptParameter))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = readOutput
            };
            return Process.Start(info);
        }
    }
}
