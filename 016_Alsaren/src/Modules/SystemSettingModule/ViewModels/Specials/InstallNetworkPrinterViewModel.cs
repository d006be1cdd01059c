/*
 * Drives the dialog that finds printers on the network and installs one of them with a driver.
 * Search clears the list and asks the network printer manager to discover printers. Each printer
 * it reports arrives through OnNetworkPrinterFound and is added on the UI thread, one entry per IP
 * address. AutoInstall is enabled only for a supported model not already installed at the same
 * address. It runs the install as a background task behind a wizard wait screen, then shows the
 * result, optionally prints a test page, raises NetworkPrinterInstalledEventHandler and drops the
 * printer from the list. All of this is set up only when the Network Printer application setting
 * is "1".
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.UtilityService;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Utilities;
using System.Linq;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices.NetworkPrinter;
using Alsaren.Infrastructure.Collections;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class InstallNetworkPrinterViewModel : ModalUiViewModel
    {
        private NetworkPrinter _selectedNetworkPrinter;
        private readonly INetworkPrinterManager _networkPrinterManager;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IWizardManager _wizardManager;
        /// <summary>
        /// Raised on the main dispatcher after each successful install, once the result message has
        /// been answered.
        /// </summary>
        public EventHandler NetworkPrinterInstalledEventHandler;

        private IReadableList<PrinterAdditionalInformation> _supportNetworkPrinters;
        public IReadableList<PrinterAdditionalInformation> SupportNetworkPrinters
        {
            // Cached after the first lookup that finds a device manager. Until then it returns
            // null and tries again on the next read.
            get
            {
                var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
                if (deviceManager != null && _supportNetworkPrinters == null)
                {
                    _supportNetworkPrinters = deviceManager.PrinterAdditionalInformations;
                }
                return _supportNetworkPrinters;
            }
        }

        public ObservableCollection<NetworkPrinter> NetworkPrinters { get; private set; }
        public ButtonCommand Search { get; private set; }
        public ButtonCommand AutoInstall { get; private set; }
        public NetworkPrinter SelectedNetworkPrinter
        {
            get { return _selectedNetworkPrinter; }
            set
            {
                // A new selection changes whether AutoInstall may run, so its can-execute state is
                // refreshed.
                if (_selectedNetworkPrinter != value)
                {
                    _selectedNetworkPrinter = value;
                    AutoInstall.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Carries the printer address and model into the background install task. It brings the
        /// success flag back to the completion handler through TaskProxy.Tag.
        /// </summary>
        class NetworkPrinterInstallDataContext
        {
            public string Model { get; set; }
            public IPAddress IPAddress { get; set; }
            public bool Result { get; set; }
        }

        private string TestPageImageFilePath
        {
            get
            {
                // Resolves to etc\systemsetting\testpage.png one level above
                // ServiceManager.RootPath.
                return System.IO.Path.Combine(ServiceManager.RootPath, "..\\etc\\systemsetting", "testpage.png");
            }
        }

        public InstallNetworkPrinterViewModel()
        {
            // A missing setting defaults to "0". In that case no list, services or commands are
            // created, and they all stay null.
            if (ResourceManager.AppSettings("Product-OptionalFeatures", "Network Printer", "0") == "1")
            {
                NetworkPrinters = new ObservableCollection<NetworkPrinter>();
                _networkPrinterManager = ServiceManager.Instance.GetService<INetworkPrinterManager>();
                _networkPrinterManager.OnNetworkPrinterFoundEventHandler += OnNetworkPrinterFound;
                _messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                _wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
                Search = new ButtonCommand("SearchNetPrinter", OnSearchNetworkPrinter, CanSearchNetworkPrinter)
                {
                    Description = "Search",
                    Icon = IconEnum.Search
                };
                AutoInstall = new ButtonCommand("AutoInstall", OnAutoIntall, CanAutoInstall)
                {
                    Description = "NetworkPrinterAutoInstall",
                    Icon = IconEnum.Confirm
                };
            }
        }

        protected override void OnCancel(object obj)
        {
            base.OnCancel(obj);
            // Cancelling also empties the found list and the selection.
            this.Reset();
        }

        private void OnSearchNetworkPrinter(object parameter)
        {
            DiscoverNetworkPrinters();
        }

        private bool CanSearchNetworkPrinter(object obj)
        {
            // Search is enabled only while a network connection is reported. UpdateSearchStatus
            // re-evaluates this when availability changes.
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

        public override void OnActive()
        {
            base.OnActive();
            // The handler is added on each activation and removed on each deactivation. This keeps
            // the static event to one subscription from this object while it is shown, and leaves
            // it holding no reference afterward.
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailableChanged;
            this.UpdateSearchStatus();
        }

        public override void OnDeActive()
        {
            base.OnDeActive();
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailableChanged;
        }

        private void OnNetworkAvailableChanged(object sender, EventArgs eventArgs)
        {
            // NetworkChange raises its events on a background thread, so the command refresh is
            // posted to the main dispatcher.
            ServiceManager.MainDispatcher.BeginInvoke((Action)UpdateSearchStatus);
        }

        private void UpdateSearchStatus()
        {
            this.Search.RaiseCanExecuteChanged();
        }

        private void OnAutoIntall(object parameter)
        {
            if (SelectedNetworkPrinter != null)
            {
                // Printers that cannot take a driver get a message instead of an install. The
                // install itself runs inside the message box service's modal action.
                if (SelectedNetworkPrinter.CanInstallDriver)
                {
                    _messageBoxService.DoModalAction(() =>
                    {
                        InstallNetworkPrinter(SelectedNetworkPrinter.IPAddress, SelectedNetworkPrinter.Model);
                    });
                }
                else
                {
                    _messageBoxService.ShowMessageBox("Message", "NotSpportNetworkPrinter");
                }
            }
        }

        private bool CanAutoInstall(object obj)
        {
            // Returns false when an installed net printer's port name parses as the same IP
            // address and its full name contains the selected model, compared case-insensitively.
            // For example, an installed "Office Model-A Series" on the selected IP blocks model
            // "model-a". Otherwise it returns true only if some supported printer's model contains
            // the selected model, compared case-sensitively.
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (deviceManager != null && SelectedNetworkPrinter != null)
            {
                var printers = deviceManager.RetrievePrinters(Alsaren.Infrastructure.Enums.PrinterType.NetPrinter);
                if (printers != null)
                {
                    foreach (Printer printer in printers)
                    {
                        IPAddress ip;
                        if (IPAddress.TryParse(printer.PortName, out ip) && !string.IsNullOrEmpty(printer.FullName) && !string.IsNullOrEmpty(SelectedNetworkPrinter.Model))
                        {
                            if (printer.FullName.ToLower().Contains(SelectedNetworkPrinter.Model.ToLower()) && object.Equals(ip, SelectedNetworkPrinter.IPAddress))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return SelectedNetworkPrinter != null && SupportNetworkPrinters.Any(printer => printer.Model.Contains(SelectedNetworkPrinter.Model));
        }

        private void OnNetworkPrinterFound(object sender, NetworkPrinterFoundEventArgs args)
        {
            if (args != null && args.NetworkPrinter != null)
            {
                ServiceManager.MainDispatcher.BeginInvoke(new Action(() =>
                {
                    // Only the first report for an IP address is kept, so repeated discovery
                    // replies add one entry. The add is posted to the main dispatcher, so the
                    // bound collection changes on the UI thread.
                    if (!NetworkPrinters.Any(p => p.IPAddress.Equals(args.NetworkPrinter.IPAddress)))
                    {
                        NetworkPrinters.Add(args.NetworkPrinter);
                    }
                }));
            }
        }

        private void PrintTestPage(string model)
        {
            if (!string.IsNullOrEmpty(model))
            {
                // The model string doubles as the name passed to the local printer provider to
                // find the installed printer.
                string printerAddress = model;
                try
                {
                    var printService = ServiceManager.Instance.GetService<Modules.PrintModule.IPrintService>();
                    if (printService != null && printService.PrinterProviders != null)
                    {
                        var localPrinterProvider = printService.PrinterProviders.FirstOrDefault(x => x.ProviderName == "Local");
                        if (localPrinterProvider != null)
                        {
                            var localprinter = localPrinterProvider.GetPrinter(printerAddress);
                            if (localprinter != null)
                            {
                                // The printer's default configuration is switched to image-file
                                // format without background drawing before the job is created.
                                var configuration = localPrinterProvider.GetDefaultConfiguration(printerAddress);
                                configuration.Format = Modules.PrintModule.PrintFormat.ImageFile;
                                configuration.IsDrawBackground = false;
                                var printJob = localprinter.CreatePrintJob(configuration);
                                // A missing image only logs an error. Any exception in the whole
                                // sequence is logged with the printer name and not rethrown.
                                if (System.IO.File.Exists(TestPageImageFilePath))
                                {
                                    System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
                                    bi.BeginInit();
                                    bi.UriSource = new Uri(TestPageImageFilePath, UriKind.RelativeOrAbsolute);
                                    bi.EndInit();
                                    printJob.AddImage(bi);
                                    printJob.Print();
                                }
                                else
                                {
                                    Logger.WriteLineError("No test page image");
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError("Failed print test page :{0}! ex:{1}", printerAddress, e);
                }
            }
        }

        private void DiscoverNetworkPrinters()
        {
            // Clearing first means each search shows only printers found in that run. Results
            // arrive later through OnNetworkPrinterFound.
            if (NetworkPrinters != null)
            {
                this.Reset();
            }
            _networkPrinterManager.RetrieveNetworkPrinters();
        }

        private void InstallNetworkPrinter(System.Net.IPAddress ipAddress, string model)
        {
            var taskManager = ServiceManager.Instance.GetService<UtilityService.ITaskManager>();

            Action callback = () =>
            {
                var dc = new NetworkPrinterInstallDataContext
                {
                    IPAddress = ipAddress,
                    Model = model
                };
                taskManager.StartNewTaskProxy("InstallNetworkPrinter", InstallNetworkPrinter, OnNetworkPrinterInstalled, dc);
            };

            // The wizard shows the InstallingWait screen and runs the callback, which starts the
            // background task. That task calls the TaskProxy overload of InstallNetworkPrinter and
            // then OnNetworkPrinterInstalled.
            _wizardManager.Startup(string.Empty, "InstallingWait", callback);
        }

        public void Reset()
        {
            // Reset assumes NetworkPrinters exists. Setting the selection to null also refreshes
            // AutoInstall through the property setter.
            this.NetworkPrinters.Clear();
            this.SelectedNetworkPrinter = null;
        }

        private void InvokeNetworkPrinterInstalled()
        {
            EventHandler handler = NetworkPrinterInstalledEventHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void InstallNetworkPrinter(UtilityService.TaskProxy taskProxy)
        {
            if (taskProxy.Tag is NetworkPrinterInstallDataContext)
            {
                var context = (NetworkPrinterInstallDataContext)taskProxy.Tag;
                // Runs in the background task. The result is stored on the shared context for the
                // completion handler.
                context.Result = _networkPrinterManager.InstallNetworkPrinter(context.IPAddress, context.Model);
            }
        }

        private void OnNetworkPrinterInstalled(UtilityService.TaskProxy taskProxy)
        {
            using (_wizardManager.ClosingWizard())
            {
                if (taskProxy != null && taskProxy.Tag is NetworkPrinterInstallDataContext)
                {
                    NetworkPrinterInstallDataContext context = (NetworkPrinterInstallDataContext)taskProxy.Tag;
                    string message = TranslateHelper.Translate(context.Result ? "NetworkPrinterInstalledSuccessfully" : "NetworkPrinterInstalledFailed");
                    // Success offers Yes and No; failure offers only Yes. The message is formatted
                    // with the display name of the current selection, not with the context's
                    // model.
                    var buttonType = _wizardManager.ShowMessage("Message", string.Format(message, _selectedNetworkPrinter.DisplayName), context.Result ? WizardButtonEnum.Yes | WizardButtonEnum.No : WizardButtonEnum.Yes);
                    _wizardManager.Close();
                    if (context.Result)
                    {
                        // On success, a Yes answer prints the test page.
                        if (buttonType == WizardButtonEnum.Yes)
                        {
                            PrintTestPage(context.Model);
                        }
                        // After success, the installed event is raised and the printer with the
                        // installed IP is removed from the list, both on the main dispatcher.
                        ServiceManager.MainDispatcher.BeginInvoke(new Action(() =>
                        {
                            InvokeNetworkPrinterInstalled();
                            NetworkPrinter printer = NetworkPrinters.FirstOrDefault(p => p.IPAddress.Equals(context.IPAddress));
                            if (printer != null)
                            {
                                NetworkPrinters.Remove(printer);
                            }
                        }));
                    }
                }
            }
        }
    }
}
