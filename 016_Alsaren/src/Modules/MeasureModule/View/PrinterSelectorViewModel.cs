/*
 * Keeps the print configuration stored under one system-setting key, loaded from a string
 * parameter, and lets the user choose a printer through a detail window. Accepted choices are
 * copied into the configuration, serialized back into the same parameter and saved, then
 * PrinterSelectionChanged is raised. Print sends a bitmap to the printer named in a supplied
 * configuration.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.PrintModule;
using Alsaren.Presentation.ViewModels.Archive.Reports.Printer;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.SystemSettingModule.ViewModels.Print;
using ResultEnum = Alsaren.Infrastructure.ViewModels.ModalUiViewModel.ModalUiResult;

namespace Alsaren.Modules.MeasureModule.View
{
    public class PrinterSelectorViewModel : ActivableViewModel
    {
        /// <summary>
        /// Replaced when a printer is chosen or a dialog is cancelled. Each replacement
        /// unsubscribes the old instance and subscribes the new one, so only the current instance
        /// is hooked.
        /// </summary>
        private PrinterInfoViewModel _printerInfo;
        private readonly PrintConfiguration _printConfiguration;
        private readonly ISystemSettingManager _sysSettingManager;
        /// <summary>
        /// Names the StringParameter read in the constructor and written back in CopyParameter.
        /// </summary>
        private readonly string _key;

        private readonly bool _showDicomPrinter;

        public PrinterInfoViewModel PrinterInfo
        {
            get
            {
                return _printerInfo;
            }
        }

        public event EventHandler PrinterSelectionChanged;

        public ButtonCommand ConfigDetailCommand { get; private set; }

        public PrintConfiguration PrintConfiguration
        {
            get
            {
                return _printConfiguration;
            }
        }

        /// <summary>
        /// If the setting manager or the parameter is missing, _printConfiguration and _printerInfo
        /// stay null, but ConfigDetailCommand is still created.
        /// </summary>
        public PrinterSelectorViewModel(string key, bool showDicomPrinter)
        {
            _key = key;
            _showDicomPrinter = showDicomPrinter;

            _sysSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (_sysSettingManager != null)
            {
                var param = _sysSettingManager.Parameters.TryGetItem(key) as StringParameter;
                if (param != null)
                {
                    _printConfiguration = new PrintConfiguration();
                    _printConfiguration.FromString(param.Value);
                    _printerInfo = new PrinterInfoViewModel(_printConfiguration);
                    _printerInfo.CloseViewRequested += PrinterInfoOnCloseViewRequested;
                }
            }

            ConfigDetailCommand = new ButtonCommand("PrinterSelectionWindowCommand", OnShowDetail);
        }

        /// <summary>
        /// Hooks the close handler before the window is shown, so the panel's result is caught when
        /// it closes.
        /// </summary>
        private void OnShowDetail(object obj)
        {
            // 打印配置界面
            var prn = new PrintersConfigPanelViewModel(_printConfiguration, _showDicomPrinter);
            prn.CloseViewRequested += DataOnCloseViewRequested;
            CreateWindow("PrinterSelectionWindow", prn);
        }

        /// <summary>
        /// Unhooks first, so each panel is handled once. On OK it adopts the panel's selected
        /// printer, moves the subscription onto it and persists the choice. Any other result
        /// changes nothing.
        /// </summary>
        private void DataOnCloseViewRequested(object sender, EventArgs eventArgs)
        {
            var prn = sender as PrintersConfigPanelViewModel;
            if (prn != null)
            {
                prn.CloseViewRequested -= DataOnCloseViewRequested;
                if (prn.Result == ModalUiViewModel.ModalUiResult.OK)
                {
                    _printerInfo.CloseViewRequested -= PrinterInfoOnCloseViewRequested;
                    _printerInfo = prn.SelecttedPrinter;
                    _printerInfo.CloseViewRequested += PrinterInfoOnCloseViewRequested;
                    CopyParameter(_printerInfo);
                    OnPrinterSelectionChanged();
                }
            }
        }

        /// <summary>
        /// The window is shown only if the UI service actually created one.
        /// </summary>
        private void CreateWindow(string windowName, object dataContext)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var winFrame = uiService.CreateWindow(windowName, dataContext);
            if (winFrame != null)
            {
                uiService.ShowUi(winFrame);
            }
        }

        /// <summary>
        /// Any result other than OK discards edits by rebuilding the printer info from the stored
        /// configuration. OK copies the edits into the configuration. Both paths raise
        /// PrinterSelectionChanged.
        /// </summary>
        private void PrinterInfoOnCloseViewRequested(object sender, EventArgs eventArgs)
        {
            var printerInfo = sender as PrinterInfoViewModel;
            if (printerInfo != null)
            {
                if (printerInfo.Result!= ModalUiViewModel.ModalUiResult.OK)
                {
                    _printerInfo.CloseViewRequested -= PrinterInfoOnCloseViewRequested;
                    _printerInfo = new PrinterInfoViewModel(_printConfiguration);
                    _printerInfo.CloseViewRequested += PrinterInfoOnCloseViewRequested;
                }
                else
                {
                    CopyParameter(_printerInfo);
                }
                OnPrinterSelectionChanged();
            }
        }

        /// <summary>
        /// In both callers the argument is _printerInfo itself, so ProviderName comes from the same
        /// object as the other fields. The configuration is serialized with ToString, the
        /// counterpart of the FromString used in the constructor, and saved immediately.
        /// </summary>
        private void CopyParameter(PrinterInfoViewModel printerInfo)
        {
            _printConfiguration.PrinterName = printerInfo.PrinterName;
            _printConfiguration.PageSize = printerInfo.PageSize.PageSize;
            _printConfiguration.PageType = printerInfo.PageType.PageType;
            _printConfiguration.Orientation = printerInfo.PrintOrientation.Orientation;
            _printConfiguration.ProviderName = _printerInfo.Provider;
            if (_sysSettingManager != null)
            {
                var param = _sysSettingManager.Parameters.TryGetItem(_key) as StringParameter;
                if (param != null)
                {
                    param.Value = _printConfiguration.ToString();
                    _sysSettingManager.SaveModifiedParameters();
                }
            }
        }

        protected virtual void OnPrinterSelectionChanged()
        {
            var handler = PrinterSelectionChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns silently on null input or when the print service, a provider whose ProviderName
        /// matches, or the named printer is missing. The first matching provider is used.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        internal void Print(BitmapSource snapShot, PrintConfiguration config)
        {
            if (snapShot != null && config != null)
            {
                try
                {

                    var printService = ServiceManager.Instance.GetService<IPrintService>();
                    if (printService != null)
                    {
                        var provider = printService.PrinterProviders
                                                   .FirstOrDefault(x => (x.ProviderName == config.ProviderName));
                        if (provider != null)
                        {
                            var printer = provider.GetPrinter(config.PrinterName);
                            if (printer != null)
                            {
                                var job = printer.CreatePrintJob(config);
                                job.AddImage(snapShot);
                                job.Print();
                            }
                        }
                    }
                }

                catch (Exception e)
                {
                    Logger.WriteLineError("Failed print to Printer:{0}! ex:{1}", config.PrinterName, e);
                }
            }
        }
    }
}
