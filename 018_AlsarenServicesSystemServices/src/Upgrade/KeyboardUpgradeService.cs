/*
 * Checks whether the keyboard firmware can be upgraded and runs the upgrade by launching an
 * external programmer executable from a firmware folder under the root path. A config.xml in that
 * folder maps product names to firmware file names and is read once, when the lazily created
 * singleton is constructed. Upgrade hands a task to the wizard; UpgradeTask runs the programmer
 * and stores its exit code in the task proxy's Tag, then OnUpgradFinished closes the wizard and,
 * on the main dispatcher, reports the result and on success runs a restart or shutdown script.
 * CanUpgrade compares the stored hardware revision with the version encoded in the firmware file
 * name.
 */
#region Importing References

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.MessageService;

#endregion

namespace Alsaren.Services.SystemServices.Upgrade
{
    /// <summary>
    /// 键盘升级服务.
    /// </summary>
    public class KeyboardUpgradeService
    {
        private const string KeyboardConfigFileName = "config.xml";
        /// <summary>
        /// Fallback key looked up in the product map when the configured product has no entry of
        /// its own.
        /// </summary>
        private const string DefaultProduct = "Default";
        private const string UpgradedKeyboardExeFile = "AlsarenFlexMatrixProgrammer.exe";
        /// <summary>
        /// Product name to firmware file name, filled once in the constructor; empty when the
        /// folder, config.xml or its XML is missing or invalid.
        /// </summary>
        private readonly Dictionary<string, string> _productFirmwareMap;
        private static KeyboardUpgradeService _instance;

        /// <summary>
        /// 获取实例
        /// </summary>
        public static KeyboardUpgradeService Instance
        {
            // Created on first access, with no locking.
            get { return _instance ?? (_instance = new KeyboardUpgradeService()); }
        }

        private static string KeyboardFirmwareFolder
        {
            get
            {
                // Recomputed on every access; the relative default is combined with the root path,
                // so it resolves to the Upgrade\KBD folder beside the root directory.
                return Path.Combine(ServiceManager.RootPath,
                        ResourceManager.AppSettings("PathManager", "KeyboardFirmwareFolder", @"..\Upgrade\KBD"));
            }
        }

        /// <summary>
        /// 初始化<see cref="KeyboardUpgradeService"/>类的新实例.
        /// </summary>
        private KeyboardUpgradeService()
        {
            // The map is read only here, so later edits to config.xml are not seen by this
            // instance.
            _productFirmwareMap = GetConfiguration(KeyboardFirmwareFolder);
        }

        #region Upgrade

        private void UpgradeTask(UtilityService.TaskProxy taskProxy)
        {
            try
            {
                // If no firmware file is mapped, FirmwareFile returns an empty string and
                // Path.Combine yields the folder path itself.
                string firmwareFile = Path.Combine(KeyboardFirmwareFolder, FirmwareFile());
                string exeFile = Path.Combine(KeyboardFirmwareFolder, UpgradedKeyboardExeFile);

                // The firmware path is wrapped in quotes so a path with spaces reaches the
                // programmer as one argument; no window and no shell are used.
                var process = new Process
                              {
                                  StartInfo =
                                  {
                                      FileName = exeFile,
                                      Arguments = "\"" + firmwareFile + "\"",
                                      CreateNoWindow = true,
                                      UseShellExecute = false,
                                  },
                              };

                process.Start();
                // Blocks the task thread until the programmer exits; its exit code is the only
                // result taken from it.
                process.WaitForExit();

                // Tag carries the outcome to OnUpgradFinished: 0 means success, any other value
                // failure.
                taskProxy.Tag = process.ExitCode;
                if (process.ExitCode == 0)
                {
                    Logger.ForceWriteLine("Upgrade keyboard firmware succeed,file: {0}", firmwareFile);
                }
                else
                {
                    Logger.ForceWriteLine("Upgrade keyboard firmware failed! File: {0} exitcode:{1}", firmwareFile, process.ExitCode);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Keyboard  firmware upgrade exception, detail {0}", ex);
                // -1 stands for an exception, such as a missing executable, so the finish handler
                // reports it as a failed upgrade with code -1.
                taskProxy.Tag = -1;
            }
        }

        private void OnUpgradFinished(UtilityService.TaskProxy taskProxy)
        {
            // WizardManager is resolved once when the type is initialized; if it was not
            // available, the finish step does nothing.
            if (WizardManager != null)
            {
                // UpgradeTask sets Tag to an int on both its success and exception paths, which
                // this cast expects.
                int exitCode = (int)taskProxy.Tag;

                // The wizard is closed inside the scope returned by ClosingWizard, before any
                // message is shown.
                using (WizardManager.ClosingWizard())
                {
                    WizardManager.Close();
                    if (exitCode == 0)
                    {
                        // The message box and script run are posted to the main dispatcher rather
                        // than executed in this callback.
                        ServiceManager.MainDispatcher.BeginInvoke(() =>
                        {
                            var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();
                            if (msgService != null)
                            {
                                msgService.ShowMessageBox("Warning",
                                    TranslateHelper.Translate("KeyboardFirwareUpgradeSucceed"),
                                    MessageBoxButtonEnum.OK,
                                    true);
                            }

                            var hostManager = ServiceManager.Instance.GetService<UtilityService.IHostManager>();
                            if (hostManager != null)
                            {
                                // After a successful upgrade the application restarts if the host
                                // allows it, otherwise the machine is shut down.
                                hostManager.RunScript(hostManager.CanRestartSoftware ? "RestartApp.vbs" : "ShutDown.vbs", "");
                            }
                        });
                    }
                    else
                    {
                        // The translated text is used as a format string with the exit code as its
                        // argument.
                        string message = TranslateHelper.Translate("KeyboardFirwareUpgradeFailed");

                        ServiceManager.MainDispatcher.BeginInvoke(() =>
                        {
                            var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();
                            if (msgService != null)
                            {
                                msgService.ShowMessageBox("Error",
                                    string.Format(message, exitCode),
                                    MessageBoxButtonEnum.OK,
                                    true);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 键盘固件升级
        /// </summary>
        public void Upgrade()
        {
            var taskManager = ServiceManager.Instance.GetService<UtilityService.ITaskManager>();
            if (taskManager != null && WizardManager != null)
            {
                // The task is not started here; the wizard receives this action and runs it as
                // part of its startup.
                Action action = () => taskManager.StartNewTaskProxy("KeyboardFirmwareUpgrade", UpgradeTask, OnUpgradFinished);

                // Both the task manager and the wizard manager are required; if either is missing,
                // Upgrade does nothing.
                WizardManager.Startup(string.Empty, "UpdateFirmwareTitle", action);
            }
        }
        #endregion Upgrade

        /// <summary>
        /// 获取是否可以升级固件
        /// </summary>
        /// <returns>返回是否可以升级固件</returns>
        public bool CanUpgrade()
        {
            string filePath = Path.Combine(KeyboardFirmwareFolder, UpgradedKeyboardExeFile);

            // The programmer executable must exist and pass the digital signature check before the
            // firmware file is considered at all.
            if (!File.Exists(filePath) || !UtilityService.DigitalSignatureChecker.VerifySignature(filePath))
            {
                Logger.ForceWriteLine("Keyboard firmware upgrader error! file is {0}", filePath);
                return false;
            }

            var firmwareFileName = FirmwareFile();
            // An empty name (no product or Default entry) or a missing file takes the else branch
            // and returns false.
            if (!string.IsNullOrEmpty(firmwareFileName)
                && File.Exists(Path.Combine(KeyboardFirmwareFolder, firmwareFileName)))
            {
                //键盘版本低于新固件
                byte hardKeyboardVersion = ResourceManager.GetValue<byte>("HardKeyboardDevice", "Revision", 0x00);
                // Only a strictly newer firmware qualifies: stored revision 3 against a file named
                // KBD_05.bin gives 3 < 5, so true; the revision defaults to 0 when the setting is
                // absent.
                if (hardKeyboardVersion < GetFirmwareVersion(firmwareFileName))
                {
                    return true;
                }
            }
            else
            {
                Logger.ForceWriteLine("Keyboard firmware file {0} error!", firmwareFileName);
                return false;
            }

            // Reached when the hardware revision is equal to or newer than the firmware version.
            return false;
        }

        /// <summary>
        /// 获取配置文件.
        /// </summary>
        /// <param name="folder">升级文件所在文件夹.</param>
        /// <returns>配置.</returns>
        private Dictionary<string, string> GetConfiguration(string folder)
        {
            // Keys are unique; the first element with a given key wins and later duplicates are
            // ignored.
            var configuration = new Dictionary<string, string>();

            // Declared outside the loop, so an element without a key attribute reuses the key read
            // from the previous element and is then skipped as a duplicate; likewise a missing
            // value attribute reuses the previous value.
            string keyValue = string.Empty;
            string valueValue = string.Empty;

            if (Directory.Exists(folder))
            {
                string filePath = Path.Combine(folder, KeyboardConfigFileName);
                if (File.Exists(filePath))
                {
                    try
                    {
                        // Each direct child of the root element is read for its key and value
                        // attributes; element names are not checked.
                        var diskFreeSpace = XElement.Load(filePath);
                        foreach (XElement element in diskFreeSpace.Elements())
                        {
                            XAttribute key = element.Attribute("key");
                            if (key != null)
                            {
                                // ReSharper disable PossibleNullReferenceException
                                keyValue = key.Value;
                                // ReSharper restore PossibleNullReferenceException
                            }

                            XAttribute value = element.Attribute("value");
                            if (value != null)
                            {
                                // ReSharper disable PossibleNullReferenceException
                                valueValue = value.Value;
                                // ReSharper restore PossibleNullReferenceException
                            }

                            // Elements whose key is empty are skipped.
                            if (!string.IsNullOrEmpty(keyValue) && !configuration.ContainsKey(keyValue))
                            {
                                configuration.Add(keyValue, valueValue);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse errors are logged and the entries added before the error are kept.
                        Logger.WriteLineError("Invalid keyboard firmware configuration. ex:{0}", ex.Message);
                    }
                }
            }

            return configuration;
        }

        private byte GetFirmwareVersion(string filePath)
        {
            // The version is the last underscore-separated part of the name without extension:
            // "Kbd_v2_12.hex" gives "12", so 12; a part that is not a number from 0 to 255 gives
            // 0.
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            if (!string.IsNullOrEmpty(fileName))
            {
                var parts = fileName.Split('_');
                byte version;

                if (byte.TryParse(parts[parts.Length - 1], out version))
                {
                    return version;
                }
            }

            return 0x00;
        }

        private string FirmwareFile()
        {
            // The product name comes from app settings and defaults to "ALSAREN8".
            string product = ResourceManager.AppSettings("Product", "AlsarenProduct", "ALSAREN8");
            string firmwareFile = string.Empty;

            // An exact product entry is preferred, then the Default entry; with neither, the
            // result is an empty string.
            if (_productFirmwareMap.ContainsKey(product))
            {
                firmwareFile = _productFirmwareMap[product];
            }
            else if (_productFirmwareMap.ContainsKey(DefaultProduct))
            {
                firmwareFile = _productFirmwareMap[DefaultProduct];
            }

            return firmwareFile;
        }

        /// <summary>
        /// Resolved once when the type is initialized; both Upgrade and OnUpgradFinished skip their
        /// work when it is null.
        /// </summary>
        private static readonly IWizardManager WizardManager = ServiceManager.Instance.GetService<IWizardManager>();
    }
}
