/*
 * Finds printers, prints a test page, and installs printer drivers and printers on Windows.
 * Installed queue names come from the local print server and are kept in _allPrinterNames. That
 * list filters USB devices found through WMI and printers reported by
 * LocalNetworkPrinterDiscoverer, so only names not yet installed raise UninstalledPrinterFound.
 * GetUninstalledPrinters does not refresh the list; until GetAllInstalledPrinterInfos or
 * PrintTestPage has run it is null and every found printer is reported. Installing registers
 * drivers from .inf files through WMI, then runs the prnport.vbs and prnmngr.vbs scripts under
 * cscript and checks their output text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Printing;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using vCloud.Windows.Utilities;
using Alsaren.IUS.Common.Log;
using Alsaren.Services.StorageVolumeService.Devices;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AfterSales;
using Point = System.Drawing.Point;
using PrintDocument =  System.Drawing.Printing.PrintDocument;
using PrintPageEventArgs = System.Drawing.Printing.PrintPageEventArgs;
using PrintPageEventHandler =  System.Drawing.Printing.PrintPageEventHandler;
using System.Drawing;

namespace vCloud.Windows.CartSystem.Printer
{
    public class CartSystemPrinterManager : ICartSystemPrinterManager, IDisposable
    {
        /// <summary>
        /// Used in GetInstalledPrinterNames only to set flags on each queue; every queue is listed
        /// whatever these two filters return.
        /// </summary>
        private static readonly EnumeratedPrintQueueTypes[] OffLinePrinterFilter = {
            EnumeratedPrintQueueTypes.WorkOffline
        };

        private static readonly EnumeratedPrintQueueTypes[] LocalPrinterFilter = {
            EnumeratedPrintQueueTypes.Local | EnumeratedPrintQueueTypes.EnableBidi
        };

        private string _taskDetailResult;

        private bool _uninstalledPrintersMessageSended;

        private string _driveName;

        /// <summary>
        /// Full names of installed queues from the last GetInstalledPrinterNames call; null until
        /// then and matched exactly, case included.
        /// </summary>
        private IList<string> _allPrinterNames;

        public event EventHandler<PrinterInfo> UninstalledPrinterFound;

        public event EventHandler UninstalledPrinterFoundCompleted;

        public event EventHandler<PrinterInfo> InstalledPrinterFound;

        public event EventHandler InstalledPrinterFoundCompleted;

        /// <summary>
        /// Runs on a pool task, so both events are raised off the caller's thread; the completed
        /// event comes from finally, after an error too, with null args.
        /// </summary>
        public void GetAllInstalledPrinterInfos()
        {
            Task.Run(() =>
            {
                try
                {
                    GetInstalledPrinterNames();
                    foreach (string name in _allPrinterNames)
                    {
                        PrinterInfo info = new PrinterInfo() { Name = name };
                        InstalledPrinterFound?.Invoke(this, info);
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"Get installed printers error: {e}");
                }
                finally
                {
                    InstalledPrinterFoundCompleted?.Invoke(this, null);
                }
            });
        }

        /// <summary>
        /// Refreshes the list and prints only to a name found there by exact match; true means
        /// Print raised no exception.
        /// </summary>
        public bool PrintTestPage(string printerName)
        {
            bool ret = false;
            GetInstalledPrinterNames();
            if (_allPrinterNames.FirstOrDefault(n => n == printerName) != null)
            {
                ret = Print(printerName);
            }

            return ret;
        }

        /// <summary>
        /// Without ip, USB printers are scanned first and network discovery targets the broadcast
        /// address; with ip, only that address is queried and the USB scan is skipped. An ip that
        /// is not an address throws in Parse and is logged.
        /// </summary>
        public void GetUninstalledPrinters(string ip = null)
        {
            Task.Run(() =>
            {
                LocalNetworkPrinterDiscoverer discover = new LocalNetworkPrinterDiscoverer();
                try
                {
                    IPAddress address = IPAddress.Broadcast;
                    if (string.IsNullOrEmpty(ip))
                    {
                        FindLocalUninstaledPrinters();
                    }
                    else
                    {
                        address = IPAddress.Parse(ip);
                    }

                    // Handlers are attached just before Discover and removed in finally, so this
                    // manager handles only results from this run.
                    discover.SetIPAddress(address);
                    discover.PrinterFound += OnNetworkPrinterFound;
                    discover.DiscoverCompleted += OnNetworkPrinterDiscoverCompleted;
                    discover.Discover();
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"GetUninstalledPrinters error:{e}");
                }
                finally
                {
                    // The completed event fires even when the ip is not an address or discovery
                    // throws, so listeners always get an end signal.
                    UninstalledPrinterFoundCompleted?.Invoke(this, null);
                    discover.PrinterFound -= OnNetworkPrinterFound;
                    discover.DiscoverCompleted -= OnNetworkPrinterDiscoverCompleted;
                    discover.Dispose();
                }
            });
        }

        /// <summary>
        /// Unpacks the zip into a folder named after the driver under the application folder,
        /// deletes the zip, and picks the first supported model containing printerName, ignoring
        /// case; e.g. x100 matches Model X100 Series. With no match driveName stays null, every
        /// model is registered from every .inf, and the printer step gets an empty driver name.
        /// </summary>
        public bool InstallPrinterDriver(string driveZipFile, PrinterDrive printerDrive, string port, string printerName)
        {
            string driveFile = Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().VCloudFolder, printerDrive.Name);
            CompressHelper.DeCompressAll(driveZipFile, driveFile);
            File.Delete(driveZipFile);
            string driveName = printerDrive.SupportedPrinterModels.FirstOrDefault(m => m.ToLower().Contains(printerName.ToLower()));
            if (!AddPrinterDrive(driveFile, driveName, printerDrive.SupportedPrinterModels))
            {
                return false;
            }

            bool result = AddPrinter(printerName, driveName, port);
            // The extracted folder is removed after the printer step, whatever its result.
            Directory.Delete(driveFile,true);
            return result;
        }

        /// <summary>
        /// Uses the folder of drivePath as the .inf source and printerName as the driver name to
        /// register; the printer is then created with drivePath's file name, without extension, as
        /// its driver and printerName as its port.
        /// </summary>
        public bool InstallPrinterDriver(string printerName, string drivePath)
        {
            if (!AddPrinterDrive(Path.GetDirectoryName(drivePath), printerName, new List<string>()))
            {
                return false;
            }

            return AddPrinter(printerName, Path.GetFileNameWithoutExtension(drivePath), printerName);
        }

        private bool AddPrinter(string printerName, string driverName, string port)
        {
            string safePort = EscapeScriptArgument(port);
            string portName = "-a -r \"" + safePort + "\" -h \"" + safePort + "\" -o raw -n 9100";  //使用raw端口
            string addPrinterCmd = "-a -p \"" + EscapeScriptArgument(printerName) + "\" -m \"" + EscapeScriptArgument(driverName) + "\" -r \"" + safePort + "\""; //添加打印机  port对应端口
            string printScriptResult = RunScriptContent("prnport.vbs", portName);
            if (!ParsePrintRunScriptResult(printScriptResult, port))
            {
                return false;
            }
            //执行prnmngr.vbs
            string result = RunScriptContent("prnmngr.vbs", addPrinterCmd);
            return ParsePrintRunScriptResult(result, printerName);
        }

        /// <summary>
        /// Removes double quotes so a value cannot end its quoted argument early, and trailing
        /// backslashes, which would escape the closing quote on the command line; e.g. Office "A"\
        /// becomes Office A. Null stays null and concatenates as empty text.
        /// </summary>
        private static string EscapeScriptArgument(string value)
        {
            return value?.Replace("\"", string.Empty).TrimEnd('\\');
        }

        /// <summary>
        /// Lists WMI Plug and Play entities whose DeviceID starts with USBPRINT and raises
        /// UninstalledPrinterFound for each name not installed; an error stops this scan and is
        /// logged, and network discovery still follows.
        /// </summary>
        private void FindLocalUninstaledPrinters()
        {
            try
            {
                ManagementClass mn = new ManagementClass("Win32_PnPEntity");
                foreach (ManagementBaseObject mo in mn.GetInstances())
                {
                    object deviceId = mo["DeviceID"];
                    if (deviceId == null || !deviceId.ToString().StartsWith("USBPRINT"))
                    {
                        continue;
                    }

                    string name = mo["Name"].ToString();
                    PrinterInfo info = new PrinterInfo { Name = name };
                    if (_allPrinterNames == null || !_allPrinterNames.Contains(info.Name))
                    {
                        UninstalledPrinterFound?.Invoke(this, info);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"GetLocalUninstaledPrinters error:{e}");
            }
        }

        /// <summary>
        /// Rebuilds _allPrinterNames from every queue of the local print server; if enumeration
        /// fails, the list keeps the names gathered before the error and is never left null.
        /// </summary>
        private void GetInstalledPrinterNames()
        {
            List<Alsaren.Services.StorageVolumeService.Devices.Printer> printers = new List<Alsaren.Services.StorageVolumeService.Devices.Printer>();
            try
            {
                using (LocalPrintServer server = new LocalPrintServer())
                {
                    PrintQueueCollection physicalPrinters = server.GetPrintQueues();
                    PrintQueueCollection offLinePrinters = server.GetPrintQueues(OffLinePrinterFilter);
                    PrintQueueCollection localPrinters = server.GetPrintQueues(LocalPrinterFilter);
                    foreach (PrintQueue physicalPrinter in physicalPrinters)
                    {
                        bool isFax = localPrinters.Any(printer => printer.Name == physicalPrinter.Name);
                        bool isLocal = offLinePrinters.Any(printer => printer.Name == physicalPrinter.Name);
                        printers.Add(new Alsaren.Services.StorageVolumeService.Devices.Printer(physicalPrinter, !isLocal, null,isFax));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"GetPrinters error:{e}");
            }

            _allPrinterNames = printers.Select(printer => printer.FullName).ToList();
        }

        /// <summary>
        /// Submits one document to the named printer, its single page drawn by
        /// PrintDocument_PrintTestPage; any exception is logged and gives false.
        /// </summary>
        private bool Print(string printerName)
        {
            try
            {
                PrintDocument pt = new PrintDocument();
                pt.PrintPage += PrintDocument_PrintTestPage;
                pt.DefaultPageSettings.PrinterSettings.PrinterName = printerName;
                pt.Print();
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Failed print test page :{printerName}! ex:{e}");
            }

            return false;
        }

        /// <summary>
        /// Draws the PNG embedded under the entry assembly's name, stretched to the page's visible
        /// area; when the resource is missing nothing is drawn and the page is blank.
        /// </summary>
        private void PrintDocument_PrintTestPage(object sender, PrintPageEventArgs e)
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            string resourceName = assembly.GetName().Name + ".Resources.Images.PrintTestPage.testpage.png";
            using (Stream stm = assembly.GetManifestResourceStream(resourceName))
            {
                if (stm != null)
                {
                    using (Image testImage = Image.FromStream(stm))
                    {
                        // 设置图像显示范围
                        e.Graphics.DrawImage(testImage, e.Graphics.VisibleClipBounds);
                        // 不再分页
                        e.HasMorePages = false;
                    }
                }
            }
        }

        /// <summary>
        /// The discoverer's NetworkPrinterInfo is raised as a PrinterInfo; null results are dropped
        /// and installed names are filtered as for USB devices.
        /// </summary>
        private void OnNetworkPrinterFound(object sender, NetworkPrinterInfo e)
        {
            if (e == null)
            {
                return;
            }

            if (_allPrinterNames == null || !_allPrinterNames.Contains(e.Name))
            {
                UninstalledPrinterFound?.Invoke(this, e);
            }
        }

        private void OnNetworkPrinterDiscoverCompleted(object sender, EventArgs e)
        {
            _uninstalledPrintersMessageSended = true;
        }

        /// <summary>
        /// Registers drivers from every .inf file under the folder with WMI AddPrinterDriver. With
        /// no driveName it tries each model against each .inf, e.g. 3 files and 2 models make 6
        /// calls, and returns true whatever WMI answers, even with no models. With a driveName it
        /// returns true at the first call returning 0, otherwise false.
        /// </summary>
        private bool AddPrinterDrive(string driveFileFolder, string driveName, IEnumerable<string> allDriveNames)
        {
            try
            {
                string[] files = Directory.GetFiles(driveFileFolder, "*.inf", SearchOption.AllDirectories);
                if (string.IsNullOrEmpty(driveName))
                {
                    foreach (string file in files)
                    {
                        foreach (string allDriveName in allDriveNames)
                        {
                            FileInfo fileInfo = new FileInfo(file);
                            ManagementClass mc = new ManagementClass("Win32_PrinterDriver");
                            ManagementObject driver = mc.CreateInstance();
                            if (driver != null)
                            {
                                driver["Name"] = allDriveName;
                                driver["FilePath"] = fileInfo.DirectoryName;
                                driver["InfName"] = file;
                                ManagementBaseObject inPara = mc.GetMethodParameters("AddPrinterDriver");
                                inPara["DriverInfo"] = driver;
                                ManagementBaseObject outPara = mc.InvokeMethod("AddPrinterDriver", inPara, null);
                                if (outPara != null)
                                {
                                    uint flag = (uint)outPara["ReturnValue"];
                                    Logger.WriteLineInfo($"Add printer drive result:{flag}");
                                }
                            }
                        }
                    }

                    return true;
                }

                foreach (string file in files)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    ManagementClass mc = new ManagementClass("Win32_PrinterDriver");
                    ManagementObject driver = mc.CreateInstance();
                    if (driver != null)
                    {
                        driver["Name"] = driveName;
                        driver["FilePath"] = fileInfo.DirectoryName;
                        driver["InfName"] = file;
                        ManagementBaseObject inPara = mc.GetMethodParameters("AddPrinterDriver");
                        inPara["DriverInfo"] = driver;
                        ManagementBaseObject outPara = mc.InvokeMethod("AddPrinterDriver", inPara, null);
                        if (outPara != null)
                        {
                            uint flag = (uint)outPara["ReturnValue"];
                            Logger.WriteLineInfo($"Add printer drive result:{flag}");
                            if (flag == 0)
                            {
                                return true;
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Failed Add printer drive ex:{e}");
            }

            return false;
        }

        /// <summary>
        /// Splits the output on CRLF, needs more than three lines and checks only the fourth for
        /// either the port or the printer message, so one parser serves both scripts; empty output,
        /// e.g. from a process that could not start, gives false.
        /// </summary>
        private bool ParsePrintRunScriptResult(string scriptResult,string name)
        {
            if (string.IsNullOrEmpty(scriptResult))
            {
                return false;
            }

            Logger.WriteLineInfo("Printer Run Script Result: " + scriptResult);
            string[] lines = scriptResult.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            if (lines.Length <= 3)
            {
                return false;
            }

            string portLine = "Created/updated port " + name;
            string printerLine = "Added printer " + name;
            return lines[3].Contains(portLine) || lines[3].Contains(printerLine);
        }

        /// <summary>
        /// Runs a script from the application base folder with cscript and returns its standard
        /// output, or empty text if the process cannot run. A script not on disk is first written
        /// there from the entry assembly's resource under Resources.Files, so later calls reuse it;
        /// a missing resource throws to the caller.
        /// </summary>
        private string RunScriptContent(string scriptName, string parameter)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, scriptName);
            if (!File.Exists(path))
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                string assemblyName = assembly?.FullName.Split(',').First();
                using (Stream stream = assembly?.GetManifestResourceStream(assemblyName + ".Resources.Files." + scriptName))
                {
                    if (stream == null)
                    {
                        throw new NullReferenceException("Can not find " + scriptName);
                    }

                    using (StreamReader sr = new StreamReader(stream))
                    {
                        File.WriteAllBytes(path, Encoding.UTF8.GetBytes(sr.ReadToEnd()));
                    }
                }
            }

            string strResult = string.Empty;
            Process process = new Process()
            {
                StartInfo =
                {
                    FileName = "cscript.exe",
                    Arguments = "\"" + path + "\" " + parameter,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            try
            {
                process.Start();
                // Output is read to the end before waiting, so the call returns after the script
                // exits; only standard output is returned.
                strResult = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Failed RunScriptContent ex:{e}");
            }

            return strResult;
        }

        public void Dispose()
        {
        }
    }
}
