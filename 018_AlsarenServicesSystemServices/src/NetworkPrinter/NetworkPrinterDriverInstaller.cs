/*
 * Installs and removes Windows network printers through the host's printing scripts, and reports
 * whether a printer is already installed. Install matches the model against the device manager's
 * additional printer information and picks a unique printer name. It then runs the port script and
 * the printer script, and only when both report success does it write that entry's registry
 * values. Install and UnInstall return false while the "Network Printer" feature is off; the
 * static IsDriverInstalled does not check it.
 */
using System.Linq;
using System.Net;
using Microsoft.Win32;
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;

using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Services.SystemServices.NetworkPrinter
{
    public class NetworkPrinterDriverInstaller
    {
        private readonly bool _isFeatureOpen;

		/// <summary>
		/// Filled on the first read of SupportNetworkPrinterInformation, then reused; it stays null
		/// while the feature is off.
		/// </summary>
		private IReadableList<PrinterAdditionalInformation> _supportNetworkPrinterInformation;

        private const string PortConfigFileName = "Prnport.vbs";
        private const string MngrFileName = "Prnmngr.vbs";

        /// <summary>
        /// Queried from the device manager on every read, so each check sees the printers installed
        /// at that moment.
        /// </summary>
        private static IReadableList<Printer> InstalledPrinters
        {
            get
            {
                var deviceManger = ServiceManager.Instance.GetService<IDeviceManager>();
                return deviceManger.RetrievePrinters(PrinterType.Network);
            }
        }

        private IReadableList<PrinterAdditionalInformation> SupportNetworkPrinterInformation
        {
            get
            {
                if (_isFeatureOpen && _supportNetworkPrinterInformation == null)
                {
                    var deviceManger = ServiceManager.Instance.GetService<IDeviceManager>();
                    _supportNetworkPrinterInformation = deviceManger.PrinterAdditionalInformations;
                }
                return _supportNetworkPrinterInformation;
            }
        }

        public NetworkPrinterDriverInstaller()
        {
            _isFeatureOpen = ResourceManager.AppSettings("Product-OptionalFeatures", "Network Printer", "0") == "1";
        } 

        #region Method

        public bool Install(IPAddress ipAddress, string model)
        {
            bool result = false;
            if (this._isFeatureOpen && SupportNetworkPrinterInformation != null)
            {
                // Takes the first entry whose model text contains the given model; an empty model
                // gives no match and a false result.
                var printerInfo = string.IsNullOrEmpty(model) ? null : SupportNetworkPrinterInformation.FirstOrDefault(p => p.Model.Contains(model));
                if (printerInfo != null)
                {
                    // Quotes and trailing backslashes are stripped because the name is placed
                    // inside double quotes on the script command line.
                    string printerType = StripArgumentQuoting(GetPrinterName(model));
                    result = ExecuteInstallScripts(ipAddress, printerType, printerInfo.DriverName);

                    if (result)
                    {
                        if (printerInfo.RegistryInfomation != null && printerInfo.RegistryInfomation.Count > 0)
                        {
                            foreach (var registryInfo in printerInfo.RegistryInfomation)
                            {
                                // Each key name is a format string whose {0} becomes the printer
                                // name, so the values land under the printer just added.
                                var location = string.Format(registryInfo.RegistryKeyName, printerType);
                                UpdatePrinterRegisterSetting(location, registryInfo.SubKeyName, registryInfo.Value, registryInfo.ValueType);
                            }
                        }
                    }
                }
            }
            return result;
        }

        public  bool UnInstall(IPAddress ipAddress, string deviceName)
        {
            return this._isFeatureOpen && ExecuteUnInstallScripts(deviceName);
        }

        /// <summary>
        /// Unknown when no device name is given. Otherwise Yes when an installed network printer's
        /// full name contains the name and its port name contains the address text, else No.
        /// </summary>
        public static NetworkPrinterInstallStatus IsDriverInstalled(IPAddress ipAddress, string deviceName)
        {
            var isInstalled = NetworkPrinterInstallStatus.Unknown;
            if (!string.IsNullOrEmpty(deviceName))
            {
                var printer = InstalledPrinters.FirstOrDefault(p => p.FullName.Contains(deviceName) && p.PortName.Contains(ipAddress.ToString()));
                isInstalled = printer != null ? NetworkPrinterInstallStatus.Yes : NetworkPrinterInstallStatus.No;
            }
            return isInstalled;
        }

        #region Private Method

        /// <summary>
        /// First creates a raw port on 9100 named after the address, and adds the printer on that
        /// port only if the port step succeeds. Each script's output is checked against the name it
        /// should report: the address for the port, the printer name for the printer.
        /// </summary>
        private bool ExecuteInstallScripts(IPAddress ipAddress, string printerType, string driverName)
        {
            //-r <ip address> -h <ip address> -o raw -n 9100
            string portIOString = string.Format("-a -r {0} -h {0} -o raw -n 9100", ipAddress);
            //-p <printer type name> -m <driver model name> -r <ip address>
            string printManagerIOString = string.Format("-a -p \"{0}\" -m \"{1}\" -r \"{2}\"", printerType,
                                                        driverName, ipAddress);
            var hostManger = ServiceManager.Instance.GetService<IHostManager>();
            string portResult = hostManger.PrintRunScript(PortConfigFileName, portIOString);
            if (!ParsePrintRunScriptResult(portResult, ipAddress.ToString())) return false;

            string printErResult = hostManger.PrintRunScript(MngrFileName, printManagerIOString);
            return ParsePrintRunScriptResult(printErResult, printerType);
        }

        /// <summary>
        /// Deletes the printer by name. The output is checked against the name as passed in, not
        /// the stripped one.
        /// </summary>
        private bool ExecuteUnInstallScripts(string printerType)
        {
            //-p <name>
            string safePrinterType = StripArgumentQuoting(printerType);
            string printManagerIOString = string.Format("-d -p \"{0}\"", safePrinterType);
            var hostManger = ServiceManager.Instance.GetService<IHostManager>();
            string printErResult = hostManger.PrintRunScript(MngrFileName, printManagerIOString);
            return ParsePrintRunScriptResult(printErResult, printerType);
        }

        /// <summary>
        /// Removes every double quote and trailing backslash so the value cannot close or extend
        /// the quoted argument it goes into; null stays null.
        /// </summary>
        private static string StripArgumentQuoting(string name)
        {
            return name == null ? null : name.Replace("\"", string.Empty).TrimEnd('\\');
        }

        /// <summary>
        /// Success needs more than three CRLF-separated lines, and the fourth (index 3) must
        /// contain "Created/updated port", "Added printer" or "Deleted printer" followed by the
        /// name. Empty output, or three lines or fewer, fails.
        /// </summary>
        private bool ParsePrintRunScriptResult(string scriptResult, string name)
        {
            if (string.IsNullOrEmpty(scriptResult)) return false;
            
            //Record log 
            Logger.ForceWriteLine("Printer Run Script Result: {0}", scriptResult);
            var printRunScriptResult = scriptResult.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
            if (printRunScriptResult.Length <= 3) return false;
            var createSuccess = "Created/updated port " + name;
            var addedSuccess = "Added printer " + name;
			var deletedSuccess = "Deleted printer " + name;
            //Add printer result should be 4th line , Index: 3;
            return printRunScriptResult[3].Contains(createSuccess) || printRunScriptResult[3].Contains(addedSuccess) || printRunScriptResult[3].Contains(deletedSuccess);
        }

        /// <summary>
        /// Model/Model_1/Model_2.../Model_9999
        /// </summary>
        private string GetPrinterName(string model)
        {
            // The model is kept as is when no installed printer's full name contains it. Otherwise
            // a suffix is added: with "M" and "M_2" installed, the greatest match "M_2" ends in 2,
            // so the result is "M_3". With only "M" installed there is no '_', so the result is
            // "M_1".
            string printerType = model;
            if (InstalledPrinters != null && InstalledPrinters.Any(p => p.FullName.Contains(model)))
            {
                int newPrinterIndex = 1;
                string barModelName = InstalledPrinters.Where(p => p.FullName.Contains(model)).Select(p => p.FullName).Max();
                int index = barModelName.LastIndexOf('_') + 1;
                if (index > 0)
                {
                    // If the text after the last '_' is not numeric, such as a model name
                    // containing '_', the suffix 1 is used.
                    int existingIndex;
                    if (int.TryParse(barModelName.Substring(index, barModelName.Length - index), out existingIndex))
                        newPrinterIndex = existingIndex + 1;
                }
                printerType = string.Format("{0}_{1}", printerType, newPrinterIndex);
            }
            return printerType;
        }

        /// <summary>
        /// Opens the key under HKEY_LOCAL_MACHINE for writing. A missing key or a value kind of
        /// None skips the write, and any exception is logged instead of thrown.
        /// </summary>
        private void UpdatePrinterRegisterSetting(string location, string subKeyName, object value, RegistryValueKind valueKind)
        {
            try
            {
                using(RegistryKey rk = Registry.LocalMachine.OpenSubKey(location, true))
                {
                    if (rk != null && valueKind != RegistryValueKind.None)
                    {
                        try
                        {
                            rk.SetValue(subKeyName, value, valueKind);
                        }
                        finally
                        {
                            rk.Close();
                        }
                    }
                }
           
            }
            catch (System.Exception e)
            {
                Logger.WriteLineError("Network Printer update registry failed {0}", e);
            }
        } 
        #endregion
        #endregion
    }
}
