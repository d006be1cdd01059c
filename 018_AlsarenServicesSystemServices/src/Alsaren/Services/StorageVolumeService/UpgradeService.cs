/*
 * Drives two upgrade flows from USB media. CheckUpgrade finds the USB upgrade folder through
 * UpgradeHelper and checks the signature of the host DLL. It then loads the DLL by reflection
 * through AlsarenUpgradeProxy to check and describe it, and on the user's OK writes a flag file
 * and shuts the system down. For FPGA firmware, HasFpgaUpdate picks the newer of the hard-disk and
 * USB rbf files and records the current and offered versions. UpgradeFirmware shows those
 * versions, writes them into UpgradeConfig.xml for the downloader and calls RestartApplication, so
 * HasFpgaUpdate has to run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Reflection;
using Alsaren.Services.MessageService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.UtilityService;
using Alsaren.Infrastructure.Utilities;
using UtilityService;

namespace Alsaren.Services.StorageVolumeService
{
    public class UpgradeService
    {
        /// <summary>
        /// Contract for the upgrade host: a description shown to the user, a gate that can refuse
        /// with a reason, and an entry point that receives the upgrade root folder.
        /// </summary>
        internal interface IAlsarenUpgrade
        {
            string Description();
            bool CanExecute(out string message);
            void Execute(string rootFolder);
        }

        /// <summary>
        /// Calls public static methods of AlsarenUpgradeHost.AlsarenUpgrade through reflection, so
        /// the loaded type does not have to implement IAlsarenUpgrade itself.
        /// </summary>
        internal class AlsarenUpgradeProxy : IAlsarenUpgrade
        {
            private Assembly _hostAssembly;
            private Type _type;

            internal AlsarenUpgradeProxy(string assemblyName)
            {
                _hostAssembly = Assembly.LoadFile(assemblyName);
                // throwOnError is true, so a DLL without this type makes the constructor throw;
                // CheckUpgrade catches that and shows the failure message.
                _type = _hostAssembly.GetType("AlsarenUpgradeHost.AlsarenUpgrade", true);
            }

            public string Description()
            {
                return _type.GetMethod("Description", BindingFlags.Static | BindingFlags.Public)
                    .Invoke(null, null) as string;
            }

            public bool CanExecute(out string message)
            {
                message = string.Empty;

                var canExecute =
                    _type.GetMethod("CanExecute", BindingFlags.Static | BindingFlags.Public);
                // A host without a CanExecute method is allowed to proceed, with an empty message.
                if (canExecute == null)
                {
                    Logger.ForceWriteLine("Old Revision AlsarenUpgradeHost, not check CanExecute.");
                    return true;
                }

                // The host method takes no arguments and is expected to return Tuple<bool,
                // string>: Item1 decides whether to proceed and Item2 is the reason handed back
                // through message.
                Tuple<bool, string> ret =
                    _type.GetMethod("CanExecute", BindingFlags.Static | BindingFlags.Public)
                        .Invoke(null, null) as Tuple<bool, string>;
                message = ret.Item2;
                return ret.Item1;
            }

            public void Execute(string rootFolder)
            {
                // rootFolder is passed as the only argument of the static Execute method.
                _type.GetMethod("Execute", BindingFlags.Static | BindingFlags.Public)
                    .Invoke(null, new object[] {rootFolder});
            }
        }

        #region -- SINGLETON PATTERN -------------------------------------------
        private static UpgradeService _instance;
        /// <summary>
        /// Created lazily on the first read of Instance.
        /// </summary>
        public static UpgradeService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new UpgradeService();
                return _instance;
            }
        }

        public UpgradeService()
        {
            // Read from the ArmPlatform entry of Product-GeneralSpecification, defaulting to false
            // when the entry is absent.
            FpgaUpgradeAvaliable = ResourceManager.GetValue<bool>("Product-GeneralSpecification", "ArmPlatform", false);
        }
        #endregion

        #region --- public methods


        /// <summary>
        /// Created empty when the user accepts a USB upgrade; an existing file is left unchanged.
        /// </summary>
        private const string UpgradeFlagFile = @"c:\windows\system32\vinnoupgraderequest.dat";
        public void CheckUpgrade()
        {
            var usbUpgradeAvaliable = false;
            // Empty when no USB drive carries the upgrade folder or when the lookup failed.
            string upgradeFolder = UpgradeHelper.GetUpgradeFolder();
            IMessageBoxService msgBox = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (!string.IsNullOrEmpty(upgradeFolder) && Directory.Exists(upgradeFolder))
            {
                usbUpgradeAvaliable = true;
                var hostFile = Path.Combine(upgradeFolder, HostDLL);
                // The host DLL is loaded only if it exists and passes DigitalSignatureChecker;
                // otherwise control falls through to the no-upgrade message.
                if (File.Exists(hostFile) && DigitalSignatureChecker.VerifySignature(hostFile))
                {
                    try
                    {
                        IHostManager dispatcher = ServiceManager.Instance.GetService<IHostManager>();
                        AlsarenUpgradeProxy proxy = new AlsarenUpgradeProxy(hostFile);
                        string message = string.Empty;
                        if (!proxy.CanExecute(out message))
                        {
                            Logger.WriteLineError("Can't perform upgrade, caused by:{0}", message);
                            // Throwing sends the refusal reason to the catch below, which shows it
                            // in the failure message box.
                            throw new Exception(message);
                        }

                        var info = proxy.Description();
                        Logger.ForceWriteLine("Upgrade {0}", info);

                        string templateResourceKey = "FoundUpgradeArg1_old";
                        // The translated template receives the host's description as argument {0}.
                        var messageContent = String.Format(TranslateHelper.Translate(templateResourceKey, true, false), info);

                        var result = msgBox.ShowMessageBox("Question", messageContent,
                            MessageBoxButtonEnum.OKCancel, true);

                        if (result == MessageBoxResultExtend.OK)
                        {
                            if (!File.Exists(UpgradeFlagFile))
                            {
                                // Close releases the handle that File.Create opens, leaving an
                                // empty file behind.
                                File.Create(UpgradeFlagFile).Close();
                            }
                            // Without an IHostManager, the flag file is still written but nothing
                            // shuts down.
                            if (dispatcher != null)
                            {
                                IHormManager hormManager = ServiceManager.Instance.GetService<IHormManager>();
                                if (hormManager != null)
                                    hormManager.CommitanddisalbeIF();
                                // Shutdown does not end this method, so the shutdown script below
                                // still runs after the application has been asked to exit.
                                Application.Current.Shutdown();
                                dispatcher.RunScript("ShutDown.vbs", "");
                            }
                        }
                        // Both the accepted and the declined answer return here, so the no-upgrade
                        // message is not shown.
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Reports any failure from loading the host, CanExecute, translation or
                        // the dialogs, using the exception's message.
                        msgBox.ShowMessageBox("", string.Format("Failed to perform upgrade, please contact manufacturer for support.\r\nex:{0}", ex.Message),
                            MessageBoxButtonEnum.OK);
                        return;
                    }
                }
                else
                    usbUpgradeAvaliable = false;
            }

            // Reached when no upgrade folder was found, or when its host DLL was missing or
            // unsigned.
            if (!usbUpgradeAvaliable)
            {
                msgBox.ShowMessageBox("", "NoValidUpgradeFound", MessageBoxButtonEnum.OKCancel);
            }
        }


        /// <summary>
        /// Asks for confirmation and then ends the application. With an IHostManager present, it
        /// calls CommitLiveIF on the IHormManager if one exists. It then runs RestartApp.vbs when
        /// the host reports CanRestartSoftware, and ShutDown.vbs otherwise.
        /// </summary>
        private void RestartApplication()
        {
            IHostManager dispatcher = ServiceManager.Instance.GetService<IHostManager>();
            IMessageBoxService msgBox = ServiceManager.Instance.GetService<IMessageBoxService>();

            var result = msgBox.ShowMessageBox("Warning", TranslateHelper.Translate("RestartAppConfirmInfo"), MessageBoxButtonEnum.OKCancel);
            if (result == MessageBoxResultExtend.OK)
            {
                Application.Current.Shutdown();
                if (dispatcher != null)
                {
                    IHormManager hormManager = ServiceManager.Instance.GetService<IHormManager>();
                    if (hormManager != null)
                        hormManager.CommitLiveIF();

                    dispatcher.RunScript(dispatcher.CanRestartSoftware ? "RestartApp.vbs" : "ShutDown.vbs", "");
                }
                else
                {
                    Logger.WriteLineError("There is no ShutDown command .");
                }
            }
        }

        /// <summary>
        /// Indicates whether the product runs on the ARM platform, as read from the general specification.
        /// </summary>
        public bool FpgaUpgradeAvaliable
        {
            get;
            private set;
        }

        /// <summary>
        ///     If there is any FPGA firmware update, return true; otherwise return false.
        /// </summary>
        public bool HasFpgaUpdate()
        {
            IHostManager dispatcher = ServiceManager.Instance.GetService<IHostManager>();
            if (dispatcher != null)
            {
                // Without an IHostManager, _currentVersion keeps its previous value, which is 0 on
                // first use.
                _currentVersion = dispatcher.KzFirmwareVersionSmall;
            }

            string fpgaFilePath = GetFpgaFilePath();
            if (string.IsNullOrEmpty(fpgaFilePath))
            {
                return false;
            }

            // Also kept for the confirmation message in UpgradeFirmware.
            _updatedVersion = GetFirmwareVersion(fpgaFilePath);
            // When FpgaCheckVersion is "0" (also the default), any rbf file found counts as an
            // update. Any other setting requires a strictly newer version: 1.3 against a running
            // 1.2 gives true, while 1.2 against 1.2 gives false.
            if (ResourceManager.AppSettings("FactoryDebug", "FpgaCheckVersion", "0") == "0")
            {
                return true;
            }

            return _updatedVersion > _currentVersion;
        }

        /// <summary>
        ///     Starts the FPGA update.
        /// </summary>
        public void UpgradeFirmware()
        {
            IMessageBoxService msgBox = ServiceManager.Instance.GetService<IMessageBoxService>();
            string fpgaFilePath = GetFpgaFilePath();

            string programFolder = ServiceManager.RootPath;
            string fpgaDownloadFilePath = Path.Combine(programFolder, UpgradedFpgaExeFile);

            try
            {
                // The downloader must exist and pass the signature check before anything is
                // written.
                if (!File.Exists(fpgaDownloadFilePath) ||
                    !DigitalSignatureChecker.VerifySignature(fpgaDownloadFilePath))
                {
                    msgBox.ShowMessageBox("Errors", "Running error");
                    Logger.WriteLineError("FPGA execution file '{0}' does not exist", fpgaDownloadFilePath);
                    return;
                }

                MessageBoxResultExtend result =
                    msgBox.ShowMessageBox("Question",
                        string.Format(TranslateHelper.Translate("UpgradeFirmwareMessage",
                            true, false), _currentVersion, _updatedVersion));
                // Only Cancel aborts; any other result continues.
                if (result == MessageBoxResultExtend.Cancel)
                {
                    return;
                }

                if (!Directory.Exists(UpgradeCacheFolder))
                {
                    Directory.CreateDirectory(UpgradeCacheFolder);
                }

                string configFileName = Path.Combine(UpgradeCacheFolder, "UpgradeConfig.xml");

                // Written in the same Configuration/add key-value form that GetFpgaConfiguration
                // reads, with absolute paths. An empty fpgaFilePath makes GetFullPath throw, and
                // the catch below reports that.
                XElement xml = new XElement("Configuration",
                    new XElement("add",
                        new XAttribute("key", "Description"),
                        new XAttribute("value",
                            string.Format(TranslateHelper.Translate("UpgradeFirmwareMessage",
                            true, false), _currentVersion, _updatedVersion))),
                    new XElement("add",
                        new XAttribute("key", "ExeName"),
                        new XAttribute("value", Path.GetFullPath(fpgaDownloadFilePath))),
                    new XElement("add",
                        new XAttribute("key", "RbfFile"),
                        new XAttribute("value", Path.GetFullPath(fpgaFilePath))));
                xml.Save(configFileName);

                // The config file is saved before the restart prompt, so it stays in place even if
                // the user cancels the restart.
                RestartApplication();
            }
            catch (System.Exception ex)
            {
                msgBox.ShowMessageBox("", string.Format("Failed to perform upgrade, please contact manufacturer for support.\r\nex:{0}", ex.Message));
            }
        }
        #endregion

        /// <summary>
        /// Maps the current product to an rbf file through config.xml, once in the hard-disk FPGA
        /// folder and once in the USB FPGA folder. It then returns the file with the higher version
        /// parsed from its name. Ties, including both files missing, go to the hard-disk path, so
        /// the result can be empty.
        /// </summary>
        private string GetFpgaFilePath()
        {
            string productName = ResourceManager.AppSettings("Product", "AlsarenProduct", "ALSAREN8");

            string rbfFileInHdd = string.Empty;
            string rbfFileInUsb = string.Empty;

            // Path.Combine returns the second argument alone when it is rooted, so the default
            // c:\Alsaren\Upgrade\fpga ignores RootPath, while a relative setting is resolved under
            // it.
            string fpgaFolder = ResourceManager.AppSettings("PathManager", "FpgaFolder", @"c:\Alsaren\Upgrade\fpga");
            //get the expected rbf file depending on the fpga configuration file in Hdd.
            string expectedFpgaFolder = Path.Combine(ServiceManager.RootPath, fpgaFolder);
            _produceFpgaConfigInHdd = GetFpgaConfiguration(expectedFpgaFolder);
            string rbfName = "";
            if (_produceFpgaConfigInHdd.ContainsKey(productName))
            {
                rbfName = Path.Combine(expectedFpgaFolder, _produceFpgaConfigInHdd[productName]);
            }
            // File.Exists is false for the empty default, so a product missing from the mapping
            // leaves rbfFileInHdd empty.
            if (File.Exists(rbfName))
            {
                rbfFileInHdd = rbfName;
            }

            //get the expected rbf file depending on the fpga configuration file in Usb.
            string expectedFpgaFolderInUsb = UpgradeHelper.GetUpgradeFpgaFolderFromUsb();
            // An empty USB folder path fails Directory.Exists and gives an empty dictionary.
            _produceFpgaConfigInUsb = GetFpgaConfiguration(expectedFpgaFolderInUsb);
            string rbfNameInUsb = "";
            if (_produceFpgaConfigInUsb.ContainsKey(productName))
            {
                rbfNameInUsb = Path.Combine(expectedFpgaFolderInUsb, _produceFpgaConfigInUsb[productName]);
            }
            if (File.Exists(rbfNameInUsb))
            {
                rbfFileInUsb = rbfNameInUsb;
            }


            double hddRbfFileVersion = GetFirmwareVersion(rbfFileInHdd);
            double usbRbfFileVersion = GetFirmwareVersion(rbfFileInUsb);
            Logger.ForceWriteLine("FPGA: rbfFileInHdd:{0} rbfFileInUsb:{1}", rbfFileInHdd, rbfFileInUsb);
            // Example: fpga_1.2.rbf on the hard disk and fpga_1.3.rbf on USB give 1.2 < 1.3, so
            // the USB path is returned.
            return hddRbfFileVersion >= usbRbfFileVersion ? rbfFileInHdd : rbfFileInUsb;
        }

        /// <summary>
        /// Reads the key and value attributes of each child of the root, for example mapping
        /// ALSAREN8 to an rbf file name. The first entry for a key wins. A missing folder or file,
        /// or a file that fails to load, yields an empty dictionary, and a load failure is also
        /// logged.
        /// </summary>
        private Dictionary<string, string> GetFpgaConfiguration(string fpgaFolder)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string key = "";
            string value = "";
            if (Directory.Exists(fpgaFolder))
            {
                //get fpgaConfig file
                string configFile = Path.Combine(fpgaFolder, FpgaConfigFileName);
                if (File.Exists(configFile))
                {
                    try
                    {
                        XElement appSettings = XElement.Load(configFile);
                        foreach (XElement addElement in appSettings.Elements())
                        {
                            XAttribute keyAttribute = addElement.Attribute("key");
                            if (keyAttribute != null)
                            {
                                key = keyAttribute.Value;
                            }

                            XAttribute valueAttribute = addElement.Attribute("value");
                            if (valueAttribute != null)
                            {
                                value = valueAttribute.Value;
                            }

                            if (!string.IsNullOrEmpty(key) && !dict.ContainsKey(key))
                            {
                                dict.Add(key, value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Invalid fpga configuration file ex:{0}", ex.Message);
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Parses the text after the last underscore of the file name without its extension, so
        /// fpga_top_1.25.rbf gives 1.25. A name without underscores is parsed whole, and an empty
        /// path or unparsable text gives 0.
        /// </summary>
        private double GetFirmwareVersion(string filePath)
        {
            double version = 0;
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            if (fileName != null)
            {
                string[] tempArray = fileName.Split(new[] { '_' });
                double.TryParse(tempArray[tempArray.Length - 1], out version);
            }
            return version;
        }
        private const string HostDLL = "AlsarenUpgradeHost.DLL";
        /// <summary>
        /// configuration file in fpga folder which store the produce rbf file name.
        /// </summary>
        private const string FpgaConfigFileName = "config.xml";
        /// <summary>
        /// Relative to ServiceManager.RootPath.
        /// </summary>
        private const string UpgradedFpgaExeFile = @"..\upgrade\FpgaDownloader.exe";

        /// <summary>
        /// Folder where UpgradeFirmware writes UpgradeConfig.xml; it is created on demand.
        /// </summary>
        private const string UpgradeCacheFolder = @"c:\alsaren\upgradeCache\Fpga";

        /// <summary>
        /// Product-to-rbf mappings from the most recent GetFpgaFilePath call, refreshed on each
        /// call.
        /// </summary>
        private Dictionary<string, string> _produceFpgaConfigInHdd;
        private Dictionary<string, string> _produceFpgaConfigInUsb;

        /// <summary>
        /// Both versions are set by HasFpgaUpdate and shown by UpgradeFirmware.
        /// </summary>
        private double _currentVersion;
        private double _updatedVersion;
    }
}
