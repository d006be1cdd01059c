/*
 * Turns function-key presses into print and store actions that can be saved as strings and rebuilt
 * by their builders. PrintAction finds its printer through lazily fetched services, and HasPrinter
 * checks and prepares a cached printer and print job before every print. The image it prints is
 * either one the clipboard captures while StoreData runs, or a fresh screen snapshot. DoPrint then
 * sends the job and replaces it with an empty one. StoreAction turns its StoreConfiguration into
 * an ExtraCommand and passes it to the Storer that StorerFactory has registered for the
 * destination.
 */
using System.Linq;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Services.SystemServices.NetworkPrinter;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Devices;
using System.Drawing;
using System.Drawing.Printing;
using System.Printing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.IO;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;
using Alsaren.Utilities;
using Point = System.Drawing.Point;
using System.ServiceProcess;
using Image = System.Drawing.Image;
using System.Windows.Media.Imaging;

namespace Alsaren.Modules.PrintModule.KeyAction
{
    /// <summary>
    /// 按下某功能键之后的动作的构造器
    /// </summary>
    public abstract class PressedKeyActionBuilder
    {
        /// <summary>
        /// 创建出一个对应的<see cref="PressKeyAction"/>
        /// </summary>
        /// <param name="obj">以字符串格式封装的<see cref="PressKeyAction"/></param>
        /// <returns></returns>
        public abstract PressKeyAction Create(string obj);
        /// <summary>
        /// 创建出来的<see cref="PressKeyAction"/>的键
        /// </summary>
        public string Key { get; protected set; }
    }

    /// <summary>
    /// Print key action that keeps its printer and print job between presses; HasPrinter creates
    /// them, DoPrint renews the job after each print, and RefreshStatus drops both so the next
    /// press rebuilds them.
    /// </summary>
    public class PrintAction : PressKeyAction
    {
        /// <summary>
        /// Name of the special replay visual during which printing is refused.
        /// </summary>
        private const string AVI = "AVI";
        /// <summary>
        /// Reused across presses until the printer reports IsChanged or an error resets it.
        /// </summary>
        private IPrinter _printer;
        private IPrintJob _printJob;
        /// <summary>
        /// Constant true, so the WriteLineInfoIf calls guarded by it always log.
        /// </summary>
        private const bool InDebug = true;
        private IPrintService _printService;
        private IClipboardService _clipboardService;
        private IStatusInfoDisplay _statusInfoDisplay;
        private IDeviceManager _deviceManager;
        private INetworkPrinterManager _networkPrinterManager;

        /// <summary>
        /// Looked up on first use; if GetService returns null the field stays null, and the lookup
        /// is retried on the next access.
        /// </summary>
        private IPrintService PrintService
        {
            get { return _printService ?? (_printService = ServiceManager.Instance.GetService<IPrintService>()); }
        }

        private IStatusInfoDisplay StatusInfoDisplay
        {
            get { return _statusInfoDisplay ?? (_statusInfoDisplay = ServiceManager.Instance.GetService<IStatusInfoDisplay>()); }
        }

        private IClipboardService ClipboardService
        {
            get { return _clipboardService ?? (_clipboardService = ServiceManager.Instance.GetService<IClipboardService>()); }
        }

        private IDeviceManager DeviceManager
        {
            get { return _deviceManager ?? (_deviceManager = ServiceManager.Instance.GetService<IDeviceManager>()); }
        }

        private INetworkPrinterManager NetworkPrinterManager
        {
            get { return _networkPrinterManager ?? (_networkPrinterManager = ServiceManager.Instance.GetService<INetworkPrinterManager>()); }
        }

        /// <summary>
        /// Must equal some provider's ProviderName; GetPrinter and HasPrinter select the provider
        /// by this exact string.
        /// </summary>
        public string PrinterProviderName { get; set; }

        public PrintConfiguration PrintConfiguration { get; set; }

        public IPrintJob PrintJob { get { return _printJob; } }

        /// <summary>
        /// Takes both names as given and queries no services, unlike the parameterless constructor.
        /// </summary>
        public PrintAction(string providerName, string printerName)
        {
            Type = KeyFuntionType.Print;
            PrinterProviderName = providerName;
            PrintConfiguration = new PrintConfiguration(printerName);
        }

        /// <summary>
        /// Used by the builder and by Clone; the default picked here is overwritten afterwards by
        /// FromString or the object initializer.
        /// </summary>
        public PrintAction()
        {
            Type = KeyFuntionType.Print;
            LoadDefaultConfig();
        }

        /// <summary>
        /// Walks providers and their printers in order and stops at the first pair with a non-empty
        /// provider name and a non-null default configuration. Both properties are assigned on
        /// every pass, so if no pair qualifies they keep the values from the last printer tried.
        /// With no providers or no printers they stay null.
        /// </summary>
        private void LoadDefaultConfig()
        {
            if (PrintService != null)
            {
                foreach (var printerProvider in PrintService.PrinterProviders)
                {
                    var printers = printerProvider.GetPrinters();
                    foreach (var printer in printers)
                    {
                        PrinterProviderName = printerProvider.ProviderName;
                        PrintConfiguration = printerProvider.GetDefaultConfiguration(printer);
                        if (!string.IsNullOrEmpty(PrinterProviderName) && PrintConfiguration != null)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the provider whose name matches is searched; its first printer that has a default
        /// configuration wins. HasPrinter ignores the returned bool and checks PrintConfiguration
        /// instead.
        /// </summary>
        private bool UseDefaultPrinter(string providerName)
        {
            if (PrintService != null)
            {
                foreach (var printerProvider in PrintService.PrinterProviders)
                {
                    if (printerProvider.ProviderName == providerName)
                    {
                        var printers = printerProvider.GetPrinters();
                        foreach (var printer in printers)
                        {
                            var config = printerProvider.GetDefaultConfiguration(printer);
                            if (config != null)
                            {
                                PrintConfiguration = config;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The provider is chosen by PrinterProviderName, not by the argument. The first provider
        /// with that name answers, even when its GetPrinter returns null.
        /// </summary>
        private IPrinter GetPrinter(string name)
        {
            if (PrintService != null && !string.IsNullOrEmpty(name))
            {
                foreach (var printerProvider in PrintService.PrinterProviders)
                {
                    if (printerProvider.ProviderName == PrinterProviderName)
                    {
                        return printerProvider.GetPrinter(name);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The argument is a translation key, not display text.
        /// </summary>
        private void ShowStatus(string status)
        {
            StatusInfoDisplay.StatusText = TranslateHelper.Translate(status);
        }

        /// <summary>
        /// Stores the current data to the PC as Vrd with single-frame, multi-frame and keep-local
        /// forced on; only the patient-info flag comes from the print configuration. Exceptions are
        /// logged and swallowed, so Print carries on to its fallback snapshot.
        /// </summary>
        private void StoreData()
        {
            try
            {
                var extraCommand = new ExtraCommand();
                var cmd1 = new StoreCommand<bool>(StoreParameterEnum.AlwaysStoreSingleFrameImage, true);
                extraCommand.Commands.Add(cmd1);
                var cmd2 = new StoreCommand<bool>(StoreParameterEnum.AlwaysStoreMultiFrameImage, true);
                extraCommand.Commands.Add(cmd2);
                var cmd3 = new StoreCommand<bool>(StoreParameterEnum.IncludingPatientInfoOnSnapshot, PrintConfiguration.IncludingPatientInfoOnSnapshot);
                extraCommand.Commands.Add(cmd3);
                var cmd4 = new StoreCommand<bool>(StoreParameterEnum.KeepFileOnLocalMachine, true);
                extraCommand.Commands.Add(cmd4);
                var storer = StorerFactory.GetStorer(StoreDestinationEnum.Pc);
                if (storer != null)
                    storer.Store(StoreFileFormat.Vrd, extraCommand);
                else
                    Logger.WriteLineError("Fail to store data , no vrd exporter");
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Fail to store data  when do print action, detail {0}", e);
            }
        }

        /// <summary>
        /// Refuses AVI replays and replays that mix patients. After HasPrinter succeeds it prints
        /// either the image captured while storing or a new screen snapshot.
        /// </summary>
        private void Print()
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager != null)
            {
                var current = probeManager.ScanImage;
                var visual = current.ActiveVisual as ISpecialReplayVisual;
                if (visual != null && visual.Name == AVI)
                {
                    ShowStatus("NotSupportPrintWhenReplayAVI");
                    return;
                }
                if (current.AreReplayImagesFromMultiPatients())
                {
                    ShowStatus("KeyNotAvailable");
                    return;
                }
            }
            // Also builds _printer and _printJob, which every later step uses.
            if (!HasPrinter()) return;
            if (this.PrintConfiguration.NeedSaveData)
            {
                // Reset before storing so that only a capture raised during this StoreData call
                // counts.
                _isClipImageCaptured = false;
                var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
                if (clipboardService != null)
                {
                    var visual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
                    var replayVisual = visual as IReplayVisual;
                    // A replayed single-frame clip is printed straight from the screen without
                    // storing it again; cine clips and other visuals go on to StoreData.
                    if (replayVisual != null)
                    {
                        var image = clipboardService.ClipImages.FirstOrDefault(x => x.ImageId == replayVisual.ClipImageId);
                        if (image != null)
                        {
                            if (!image.IsCine)
                            {
                                PrintSnapShotImage();
                                return;
                            }
                        }
                    }                    
                    // The handler is attached only while StoreData runs, so a capture raised by
                    // this store prints the captured file. It is removed in finally so that
                    // captures from later stores, including StoreAction, do not print.
                    clipboardService.ClipImageCaptured += ClipboardServiceOnClipImageCaptured;
                    try
                    {
                        StoreData();
                    }
                    finally
                    {
                        clipboardService.ClipImageCaptured -= ClipboardServiceOnClipImageCaptured;
                    }
                }
                // The handler has already printed. Otherwise, including when no clipboard service
                // exists, the code falls through to a snapshot.
                if (_isClipImageCaptured)
                    return;
            }
            PrintSnapShotImage();
        }

        /// <summary>
        /// Publishes the job as the service's current job. Only a ready job is printed, and then it
        /// is replaced by a new job from the same printer so the next press starts empty. If the
        /// job is not ready nothing prints and CurrentPrintJob stays set.
        /// </summary>
        private void DoPrint()
        {
            PrintService.CurrentPrintJob = _printJob;
            if (_printJob.IsReady)
            {
                ShowStatus("StartPrint");    
                _printJob.Print();
                _printJob = _printer.CreatePrintJob(PrintConfiguration);
                if (PrintService != null)
                {
                    PrintService.CurrentPrintJob = null;
                }
            }
            Logger.WriteLineInfoIf(InDebug, "print action happen");
        }

        private void PrintSnapShotImage()
        {
            // Takes a relaid-out screen snapshot, with patient info when the print configuration
            // asks for it, and adds it to the cached job.
            var image = ClipboardService.TakeSnapShot(SnapshotType.RelayoutScreen, PrintConfiguration.IncludingPatientInfoOnSnapshot, true);
            System.Windows.Media.Imaging.BitmapSource bs = image.GetBitmap();
            _printJob.AddImage(bs);
            DoPrint();
        }

        /// <summary>
        /// Set by the capture handler and read by Print after StoreData returns.
        /// </summary>
        private bool _isClipImageCaptured = false;
        /// <summary>
        /// Copies the captured snapshot file into memory and closes the file before decoding, so
        /// the BitmapImage never holds the file open. If the file does not exist the flag stays
        /// false and Print falls back to a snapshot.
        /// </summary>
        private void ClipboardServiceOnClipImageCaptured(object sender, ClipImgEventArgs clipImgEventArgs)
        {
            var file = clipImgEventArgs.ClipImage.GetSnapshotFilePath();
            if (File.Exists(file))
            {
                var memory = new MemoryStream();
                using (FileStream fs = new FileStream(file, FileMode.Open))
                {
                    fs.CopyTo(memory);
                }
                // CopyTo leaves the position at the end; without rewinding, the decoder would read
                // nothing.
                memory.Seek(0, SeekOrigin.Begin);
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = memory;
                bitmap.EndInit();
                _printJob.AddImage(bitmap);
                DoPrint();
                _isClipImageCaptured = true;
            }
        }

        /// <summary>
        /// Clears cached state so the next HasPrinter call creates a new printer and job.
        /// </summary>
        private void RefreshStatus()
        {
            _printer = null;
            _printJob = null;
            if (PrintService != null)
            {
                PrintService.CurrentPrintJob = null;
            }
        }

        /// <summary>
        /// False when the manager is unavailable or the printer is null.
        /// </summary>
        private bool IsNetworkPrinterOnline(Alsaren.Services.StorageVolumeService.Devices.Printer printer)
        {
            return NetworkPrinterManager != null && printer != null && NetworkPrinterManager.IsNetworkPrinterOnline(printer);
        }

        /// <summary>
        /// Every failure in HasPrinter goes through here, so a failed check also discards the
        /// cached printer and job.
        /// </summary>
        private void ReprotError(string errerLog, string statusText)
        {
            Logger.WriteLineError(errerLog);
            ShowStatus(statusText);
            RefreshStatus();
        }

        /// <summary>
        /// Checks in order: provider name, configuration (falling back to the provider's default),
        /// the "NotSelected" printer name, that the provider lists the printer, a live printer and
        /// job, and, for local printers only, that the printer is online. The first failure
        /// reports, resets and returns false.
        /// </summary>
        private bool HasPrinter()
        {
            if (PrintService == null || string.IsNullOrEmpty(PrinterProviderName))
            {
                ReprotError("Print action has no printer provider config", "NoPrintConfiguration");
                return false;
            }
            // check the configuration
            if (PrintConfiguration == null)
            {
                UseDefaultPrinter(PrinterProviderName);
                if (PrintConfiguration == null)
                {
                    ReprotError("Error load default print config", "NoPrintConfiguration");
                    return false;
                }
            }
            if (PrintConfiguration.PrinterName == "NotSelected")
            {
                ReprotError("Not select printer", "ErrorPrintConfiguration");
                return false;
            }
            // The configured name must appear in the provider's current printer list, so a printer
            // removed since configuration is rejected here before any printer object is built.
            var provider = PrintService.PrinterProviders.FirstOrDefault(x => x.ProviderName == PrinterProviderName);
            if (provider == null || !provider.GetPrinters().Contains(PrintConfiguration.PrinterName))
            {
                ReprotError("No provider for print config", "ErrorPrintConfiguration");
                return false;
            }
            // create a printer
            if (_printer != null && _printer.IsChanged)
            {
                RefreshStatus();
            }
            if (_printer == null)
            {
                _printer = GetPrinter(PrintConfiguration.PrinterName);
                if (_printer == null)
                {
                    ReprotError(string.Format("Cann't find printer {0}", PrintConfiguration.PrinterName), "NoPrinterWarningText");
                    return false;
                }
                _printJob = _printer.CreatePrintJob(PrintConfiguration);
            }
            if (_printJob == null)
            {
                _printJob = _printer.CreatePrintJob(PrintConfiguration); // if has added printer in printer list page before done the role validata we should create the printjob again                                                            
                if (_printJob == null)
                {
                    ReprotError(string.Format("Cann't create print job for printer {0}", PrintConfiguration.PrinterName), "ErrorCreatePrintJob");
                    return false;
                }
            }
            // The online check applies only to LocalPrinterProvider when a device manager exists;
            // every other case is accepted here.
            if (DeviceManager == null || !(provider is LocalPrinterProvider)) return true;
            var isOnline = false;
            var printers = DeviceManager.RetrievePrinters(PrinterType.All);
            if (printers != null)
            {
                // Matched by FullName against the cached printer's name. A printer not found stays
                // offline; network printers are checked through NetworkPrinterManager, the rest by
                // their own IsOnline flag.
                var printer = printers.FirstOrDefault(x => x.FullName == _printer.PrinterName);
                if (printer != null)
                {
                    isOnline = (printer.PrinterType & PrinterType.Network) != 0 ? IsNetworkPrinterOnline(printer) : printer.IsOnline;
                }
            }

            // The FactoryDebug setting AllowOffLinePrinters (default false) lets an offline
            // printer through.
            if (!ResourceManager.GetValue("FactoryDebug", "AllowOffLinePrinters", false) && !isOnline)
            {
                ReprotError("Printer offline", "PrinterOffline");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The audit scope spans the whole modal run of Print. PrintConfiguration is read for the
        /// audit text before any check runs.
        /// </summary>
        public override void Action(object obj)
        {
            using (new AuditTrial("Print action is triggerd, PrinterName is {0}, format is {1}", PrintConfiguration.PrinterName, PrintConfiguration.Format))
            {
                var service = ServiceManager.Instance.GetService<IMessageBoxService>();
                service.DoModalAction(Print);
            }
        }

        /// <summary>
        /// Format read back by FromString: a provider "P1" with a configuration gives
        /// "PrinterProviderName:P1|&lt;config type name&gt;|&lt;config text&gt;", and without one
        /// just "PrinterProviderName:P1".
        /// </summary>
        public override string ToString()
        {
            if (PrintConfiguration != null) return string.Format("PrinterProviderName:{0}|{1}|{2}", PrinterProviderName, PrintConfiguration.GetType().Name, PrintConfiguration);
            return string.Format("PrinterProviderName:{0}", string.IsNullOrEmpty(PrinterProviderName) ? string.Empty : PrinterProviderName);
        }

        /// <summary>
        /// The first part sets the provider name only when it splits on ':' into exactly two pieces
        /// whose first is "PrinterProviderName". Otherwise the default from the constructor
        /// remains. The rest is handed to GeneratePrintConfiguration.
        /// </summary>
        public override void FromString(string value)
        {
            string chunk1;
            string chunk2;
            KeyActionSerilizeHelper.SplitTwoPartUsingChar(value, '|', out chunk1, out chunk2);
            if (!string.IsNullOrEmpty(chunk1))
            {
                var spacer = chunk1.Split(':');
                if (spacer.Length == 2)
                {
                    if (spacer[0] == "PrinterProviderName")
                    {
                        PrinterProviderName = spacer[1];
                    }
                }
            }
            PrintConfiguration = KeyActionSerilizeHelper.GeneratePrintConfiguration(chunk2);
        }
        /// <summary>
        /// The parameterless constructor first loads defaults, then the initializer replaces them
        /// with this instance's name and a cloned configuration.
        /// </summary>
        public override PressKeyAction Clone()
        {
            var newItem = new PrintAction
            {
                PrinterProviderName = PrinterProviderName,
                PrintConfiguration = PrintConfiguration == null ? null : PrintConfiguration.Clone()
            };
            return newItem;
        }

        /// <summary>
        /// Compares the provider name by string and the configuration by its own Equals.
        /// </summary>
        public bool Equals(PrintAction other)
        {
            return PrinterProviderName == other.PrinterProviderName && PrintConfiguration.Equals(other.PrintConfiguration);
        }

        /// <summary>
        /// Combines the same two members Equals compares, so equal actions hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return PrinterProviderName.GetHashCode() ^ PrintConfiguration.GetHashCode();
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never equals a PrintAction.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PrintAction)obj);
        }
    }

    /// <summary>
    /// <see cref="PrintAction"/>对应的<see cref="PressedKeyActionBuilder"/>
    /// </summary>
    class PrintActionBuilder : PressedKeyActionBuilder
    {
        /// <summary>
        /// This literal key maps stored strings back to this builder.
        /// </summary>
        public PrintActionBuilder()
        {
            Key = "PrintAction";
        }

        /// <summary>
        /// Starts from the default-configured action, then overwrites it from the string.
        /// </summary>
        public override PressKeyAction Create(string value)
        {
            var action = new PrintAction();
            action.FromString(value);
            return action;
        }
    }


    /// <summary>
    /// Store key action that translates its StoreConfiguration into storer commands and hands them
    /// to the Storer registered for its destination.
    /// </summary>
    public class StoreAction : PressKeyAction
    {
        private const bool InDebug = true;
        public StoreConfiguration StoreConfiguration { get; set; }
        public static bool Initilized = false;
        private const string IncludingPatientInfoOnSnapshotParameterName = "IncludingPatientInfoOnSnapshot";
        private const string AlwaysStoreSingleFrameImageParameterName = "AlwaysStoreSingleFrameImage";

        public StoreAction()
        {
            StoreConfiguration = new StoreConfiguration();
            Type = KeyFuntionType.Store;
        }

        /// <summary>
        /// Builds seven typed commands from the configuration and passes them with the file format
        /// to the storer. A missing configuration or storer shows "KeyNotAvailable" and logs an
        /// error instead.
        /// </summary>
        private void Store()
        {
            if (StoreConfiguration != null)
            {
                var extraCommand = new ExtraCommand();
                var cmd1 = new StoreCommand<bool>(StoreParameterEnum.AlwaysStoreSingleFrameImage, StoreConfiguration.AlwaysStoreSingleFrameImage);
                extraCommand.Commands.Add(cmd1);

                var cmd2 = new StoreCommand<bool>(StoreParameterEnum.AlwaysStoreMultiFrameImage, StoreConfiguration.AlwaysStoreMultiFrameImage);
                extraCommand.Commands.Add(cmd2);

                var cmd3 = new StoreCommand<bool>(StoreParameterEnum.IncludingPatientInfoOnSnapshot, StoreConfiguration.IncludingPatientInfoOnSnapshot);
                extraCommand.Commands.Add(cmd3);

                Logger.WriteLineInfo("AlwaysStoreSingleFrameImage is {0},IncludingPatientInfoOnSnapshot is {1}", cmd1.Value, cmd3.Value);

                var cmd4 = new StoreCommand<bool>(StoreParameterEnum.UploadAfterEndExam, StoreConfiguration.UploadAfterEndExam);
                extraCommand.Commands.Add(cmd4);

                var cmd5 = new StoreCommand<bool>(StoreParameterEnum.KeepFileOnLocalMachine, StoreConfiguration.KeepFileOnLocalMachine);
                extraCommand.Commands.Add(cmd5);

                // StorageTimeSpan is passed as a double under DurationSeconds.
                var cmd6 = new StoreCommand<double>(StoreParameterEnum.DurationSeconds,StoreConfiguration.StorageTimeSpan);
                extraCommand.Commands.Add(cmd6);

                var cmd7 = new StoreCommand<StoreImageTypeEnum>(StoreParameterEnum.StoreImageType, StoreConfiguration.ImageType);
                extraCommand.Commands.Add(cmd7);

                var storer = StorerFactory.GetStorer(StoreConfiguration.StoreDestination);
                if (storer != null) storer.Store(StoreConfiguration.FileFormat, extraCommand);
                else
                {
                    StatusNotAvailable();
                    Logger.WriteLineError("Store action don't has exporter");
                }
            }
            else
            {
                StatusNotAvailable();
                Logger.WriteLineError("Store action don't has configuration");
            }
            Logger.WriteLineInfoIf(InDebug, "Store action happen");
        }

        /// <summary>
        /// Null-checks the status service, so a missing display is skipped silently.
        /// </summary>
        private void StatusNotAvailable()
        {
            var status = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
            if (status != null)
            {
                status.StatusText = TranslateHelper.Translate("KeyNotAvailable");
            }
        }

        public override void Action(object obj)
        {
            // StoreConfiguration is read for the audit text before Store checks it for null.
            using (new AuditTrial("Store action is triggerd,StoreDestination is {0}, format is {1},UploadAfterEndExam is {2},KeepFileOnLocalMachine is {3}",StoreConfiguration.StoreDestination,StoreConfiguration.FileFormat,StoreConfiguration.UploadAfterEndExam,StoreConfiguration.KeepFileOnLocalMachine))
            {
                Store();
            }
        }

        public override string ToString()
        {
            // Writes "<config type name>|<config text>"; with no configuration it falls back to
            // the base ToString.
            if (StoreConfiguration != null) return string.Format("{0}|{1}", StoreConfiguration.GetType().Name, StoreConfiguration);
            return base.ToString();
        }

        public override void FromString(string value)
        {
            // The whole string, type-name prefix included, goes to the helper.
            StoreConfiguration = KeyActionSerilizeHelper.GenerateStoreConfiguration(value);
        }

        public override PressKeyAction Clone()
        {
            // Deep copy through the configuration's Clone, so edits to the copy leave this
            // instance unchanged.
            return new StoreAction
            {
                StoreConfiguration = StoreConfiguration == null ? null : StoreConfiguration.Clone()
            };
        }

        public bool Equals(StoreAction other)
        {
            return StoreConfiguration.Equals(other.StoreConfiguration);
        }

        public override int GetHashCode()
        {
            // Mixes in Type as well as the configuration.
            return StoreConfiguration.GetHashCode() ^ Type.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact runtime type match, as in PrintAction.
            if (obj.GetType() != GetType()) return false;
            return Equals((StoreAction)obj);
        }
    }
}
