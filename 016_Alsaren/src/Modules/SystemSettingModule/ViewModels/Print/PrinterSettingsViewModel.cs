/*
 * Backs a modal printer-settings dialog. It builds a list of printers from every provider the
 * print service exposes, tracks the selected printer, and swaps in a detail-settings view model
 * that matches that printer's configuration. Setting PrintAction is the entry point: it rebuilds
 * the list, selects the printer named in the action, and loads its detail settings. Submitting
 * turns the detail settings back into a new PrintAction, and USB plug events from the device
 * manager rebuild the list while keeping the current selection. The smaller view models pair an
 * enum or string value with the display text used in selection lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.Dicom.Print;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Models.Base.ImageStorage;
using PrintFormat = Alsaren.Modules.PrintModule.PrintFormat;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Print
{
    /// <summary>
    /// 打印
    /// </summary>
    public class PrinterSettingsViewModel : ModalUiViewModel
    {
        protected readonly IPrintService PrintService;
        private PrintAction _printAction;
        private PrinterProviderViewModel _selectedPrinter;
        private PrinterDetailSettingViewModel _detailSetting;
        private NotificationList<PrinterProviderViewModel> _printers;
        /// <summary>
        /// Exposed read-only; the list is replaced as a whole by GetPrinters rather than edited in
        /// place, so bindings learn of changes through the Printers change notification.
        /// </summary>
        public IReadableList<PrinterProviderViewModel> Printers
        {
            get
            {
                return _printers;
            }
        }

        public PrinterProviderViewModel SelectedPrinter
        {
            get
            {
                return _selectedPrinter;
            }

            set
            {
                // Null is ignored, so the selection cannot be cleared through this setter, and
                // re-selecting an equal printer skips the configuration reload.
                if (value != null && !value.Equals(_selectedPrinter))
                {
                    _selectedPrinter = value;
                    // The stored configuration for this provider and printer pair decides whether
                    // DetailSetting becomes the DICOM or the generic detail view model.
                    var printConfiguration = PrintService.GetPrintConfiguration(_selectedPrinter.ProviderName,
                        _selectedPrinter.PrinterName);
                    UpdatePrintDetailSettings(printConfiguration);
                    RaisePropertyChanged(() => SelectedPrinter);
                }
            }
        }

        /// <summary>
        /// 详细设置
        /// </summary>
        public PrinterDetailSettingViewModel DetailSetting
        {
            get
            {
                return _detailSetting;
            }

            set
            {
                // While no detail setting exists, any value is accepted, null included. After
                // that, a value that Equals the current one raises no change.
                if (_detailSetting == null || !_detailSetting.Equals(value))
                {
                    _detailSetting = value;
                    RaisePropertyChanged(() => DetailSetting);
                }
            }
        }

        /// <summary>
        /// 打印按钮
        /// </summary>
        public PrintAction PrintAction
        {
            get
            {
                return _printAction;
            }

            set
            {
                if (value != null)
                {
                    // Stored before GetPrinters runs, because GetPrinters reads PrintAction to
                    // re-add the configured printer when no provider reports it.
                    _printAction = value;
                    GetPrinters();
                    if (Printers != null)
                    {
                        // A printer matches only when both its name and its provider name agree
                        // with the action. With no configuration, or no match, the first printer
                        // is chosen, and that is null when the list is empty.
                        SelectedPrinter = Printers.FirstOrDefault(p =>
                                _printAction.PrintConfiguration != null && p.PrinterName == _printAction.PrintConfiguration.PrinterName && p.ProviderName == _printAction.PrinterProviderName)
                                ?? Printers.FirstOrDefault();
                    }

                    // Runs after the selection, so a non-null configuration carried by the action
                    // replaces the one the SelectedPrinter setter loaded for that printer. A null
                    // configuration leaves the stored one in place.
                    UpdatePrintDetailSettings(_printAction.PrintConfiguration);
                }
            }
        }
        public PrinterSettingsViewModel()
        {
            PrintService = ServiceManager.Instance.GetService<IPrintService>();

            // Relabels the inherited cancel and submit buttons of the modal dialog.
            this.Cancel.Description = "Back";
            this.Submit.Description = "ExtendedKeyConfirm";
            Alsaren.Services.StorageVolumeService.IDeviceManager manager = ServiceManager.Instance.GetService<Alsaren.Services.StorageVolumeService.IDeviceManager>();
            // OnDeActive removes the handler when the dialog closes and OnActive takes it again when
            // the dialog shows, so the device manager does not keep a closed dialog alive.
            manager.PrinterChanged += DeviceOnPrinterChanged;
        }

        public override void OnActive()
        {
            base.OnActive();
            var manager = ServiceManager.Instance.GetService<Alsaren.Services.StorageVolumeService.IDeviceManager>();
            // Removed first, since the constructor has already added it for the first showing.
            manager.PrinterChanged -= DeviceOnPrinterChanged;
            manager.PrinterChanged += DeviceOnPrinterChanged;
        }

        public override void OnDeActive()
        {
            // Detached before the base deactivation runs.
            ServiceManager.Instance.GetService<Alsaren.Services.StorageVolumeService.IDeviceManager>().PrinterChanged -= DeviceOnPrinterChanged;
            base.OnDeActive();
        }

        /// <summary>
        /// usb打印机插拔事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void DeviceOnPrinterChanged(object sender, EventArgs eventArgs)
        {
            //先清除所有打印机，再通过 PrinterChanged更新打印机列表，避免重复的打印机名称存在
            this.GetPrinters();
            // Uses the backing fields directly, so the selection is kept as it is and
            // DetailSetting is not reloaded from the print service; only a change notification is
            // raised.
            if (this._printers != null)
            {
                if (this._selectedPrinter == null)
                {
                    // With nothing selected yet, the first printer is taken, or null when no
                    // provider reports any.
                    this._selectedPrinter = this._printers.FirstOrDefault();
                }
                else
                {
                    // When the selected printer is gone from the rebuilt list, for example after
                    // it was unplugged, the old instance is appended so the selection stays
                    // visible in the list.
                    if (!this._printers.Any(x => x.PrinterName == this._selectedPrinter.PrinterName  && x.ProviderName == this._selectedPrinter.ProviderName))
                    {
                        this._printers.Add(this._selectedPrinter);
                    }
                    // GetPrinters created new instances, so the selection is pointed at the
                    // matching object in the current list. For example, with printer "P1" of
                    // provider "X" still attached, the new "P1"/"X" entry replaces the old
                    // reference; if it was unplugged, the appended old object is found.
                    this._selectedPrinter = this._printers.FirstOrDefault(x => x.PrinterName == this._selectedPrinter.PrinterName && x.ProviderName == this._selectedPrinter.ProviderName);
                }
                this.RaisePropertyChanged(() => this.SelectedPrinter);
            }
        }

        private void GetPrinters()
        {
            // Built from the current PrintAction so that a saved printer stays selectable even
            // while its provider does not report it.
            PrinterProviderViewModel defaultPrinter = null;
            if (this.PrintAction != null && this.PrintAction.PrintConfiguration != null)
            {
                defaultPrinter = new PrinterProviderViewModel(this.PrintAction.PrintConfiguration.PrinterName,
                this.PrintAction.PrinterProviderName);
            }
            var printerProviders = PrintService.PrinterProviders;
            // A new list is created on every call, which is why callers must re-resolve any
            // selected instance against it.
            this._printers = new NotificationList<PrinterProviderViewModel>(null, 4);
            foreach (IPrinterProvider printerProvider in printerProviders)
            {
                // Each printer name is paired with its provider's name, so two providers may
                // report the same printer name without the entries being confused.
                this._printers.AddRange(printerProvider.GetPrinters().Select((printer) =>new PrinterProviderViewModel(printer, printerProvider.ProviderName)));
            }
            // Appended only when no reported printer has the same name and provider.
            if (defaultPrinter != null && !this._printers.Any(p => p.PrinterName == defaultPrinter.PrinterName && p.ProviderName == defaultPrinter.ProviderName))
            {
                this._printers.Add(defaultPrinter);
            }
            this.RaisePropertyChanged(() => this.Printers);
        }

        protected override void OnSubmit(object obj)
        {//实现打印机详细设置保存功能
            // Saves only when detail settings exist and a printer with a non-empty name is
            // selected; otherwise the dialog just submits without changing PrintAction.
            if (this.DetailSetting != null && this.SelectedPrinter != null && !string.IsNullOrEmpty(this.SelectedPrinter.PrinterName))
            {
                var configuration = this.DetailSetting.GetPrintConfiguration();
                // Assigning through the property rebuilds the printer list, re-selects the printer
                // and reloads detail settings from the new configuration before the base submit
                // runs.
                PrintAction = new PrintAction
                              {
                                 PrintConfiguration = configuration, 
                                 PrinterProviderName = this.SelectedPrinter.ProviderName
                              };
            }
            base.OnSubmit(obj);
        }

        private void UpdatePrintDetailSettings(Modules.PrintModule.PrintConfiguration printConfiguration)
        {
            if (printConfiguration != null)
            {
                // An exact type comparison, so a subclass of DicomPrintConfiguration gets the
                // generic detail view model.
                if (printConfiguration.GetType()==typeof(DicomPrintConfiguration))
                {
                    this.DetailSetting = new DicomPrinterDetailSettingViewModel((DicomPrintConfiguration)printConfiguration);
                }
                else
                {
                    // A null configuration reaches neither branch and leaves the current
                    // DetailSetting unchanged.
                    this.DetailSetting = new PrinterDetailSettingViewModel(printConfiguration);
                }
            }
           
        }

    }

    /// <summary>
    /// 打印格式
    /// </summary>
    public class PrintFormatViewModel : ViewModel
    {
        /// <summary>
        /// 打印格式
        /// </summary>
        public PrintFormat Format { get; private set; }

        public PrintFormatViewModel(PrintFormat format)
        {
            this.Format = format;
            // The description is computed once, when the object is constructed.
            this.Description = GetFormatDescription(format);
        }

        private string GetFormatDescription(PrintFormat format)
        {
            // Labels are fixed English strings and are not passed through Translate. Any value not
            // listed falls back to the 1X1 label, though Format keeps the real value.
            switch (format)
            {
                case PrintFormat.Images1X1:
                    return "Images 1X1";
                case PrintFormat.Images1X2:
                    return "Images 1X2";
                case PrintFormat.Images2X1:
                    return "Images 2X1";
                case PrintFormat.Images2X2:
                    return "Images 2X2";
                case PrintFormat.Images1X3:
                    return "Images 1X3";
                case PrintFormat.Images3X1:
                    return "Images 3X1";
                case PrintFormat.Images2X3:
                    return "Images 2X3";
                case PrintFormat.Images3X2:
                    return "Images 3X2";
                case PrintFormat.Images3X3:
                    return "Images 3X3";
                case PrintFormat.ImageOnlyA42X3:
                    return "ImageOnly A4 2X3 (Template)";
                case PrintFormat.ImageOnly6R2X3:
                    return "ImageOnly 6R 2X3 (Template)";
                case PrintFormat.ImageOnlyS8R2X4:
                    return "ImageOnly S8R 2X4 (Template)";
                case PrintFormat.Images3X4:
                    return "Images 3X4";
                case PrintFormat.Images3X5:
                    return "Images 3X5";
                default:
                    return "Images 1X1";
            }
        }
    }

    /// <summary>
    /// A4 A5等
    /// </summary>
    public class PageSizeViewModel : ViewModel
    {
        public string PageSize { get; private set; }

        /// <summary>
        /// Keeps the raw string for the configuration and shows its translated form.
        /// </summary>
        public PageSizeViewModel(string description)
        {
            this.PageSize = description;
            this.Description = description.Translate();
        }
    }

    /// <summary>
    /// 200  Classic 灰度激光  color   Semi-professional Blue film  Blue  Digital blue film PANodry 彩色激光
    /// </summary>
    public class PageTypeViewModel : ViewModel
    {
        public string PageType { get; private set; }

        /// <summary>
        /// Same pattern as PageSizeViewModel: the raw type string is stored and the translated text
        /// is displayed.
        /// </summary>
        public PageTypeViewModel(string description)
        {
            this.PageType = description;
            this.Description = description.Translate();
        }
    }

    /// <summary>
    /// DICOM打印方向
    /// </summary>
    public class PrintOrienationViewModel : ViewModel
    {
        /// <summary>
        /// 打印方向
        /// </summary>
        public PrintOrienation Orienation { get; private set; }

        public PrintOrienationViewModel(PrintOrienation orienation)
        {
            this.Orienation = orienation;
            this.Description = GetOrienationDescription(orienation);
        }

        public string GetOrienationDescription(PrintOrienation orienation)
        {
            // Every value other than Horizontal is labelled Vertical, and the label is not
            // translated.
            if(orienation == PrintOrienation.Horizontal)
                return "Horizontal";
            return "Vertical";
        }

    }

    /// <summary>
    /// 打印方向
    /// </summary>
    public class PrintOrientationViewModel : ViewModel
    {
        /// <summary>
        /// 打印方向
        /// </summary>
        public System.Printing.PageOrientation Orientation { get; private set; }
        
        public PrintOrientationViewModel(System.Printing.PageOrientation orientation)
        {
            this.Orientation = orientation;
            this.Description = GetOrientationDescription(orientation).Translate(); //PageOrientation.Unknown==0 需要转译
        }

        private static string GetOrientationDescription(System.Printing.PageOrientation orientation)
        {
            // Unknown is shown as the "ReferToPrinter" text key. Every other orientation uses its
            // enum name, for example Landscape becomes "Landscape" before translation.
            return orientation == System.Printing.PageOrientation.Unknown ? "ReferToPrinter" : orientation.ToString();
        }
    }

    /// <summary>
    /// 打印大小
    /// </summary>
    public class PrintSizeViewModel : ViewModel
    {
        /// <summary>
        /// 打印大小
        /// </summary>
        public PrintSize Size { get; private set; }

      

        public PrintSizeViewModel(PrintSize size)
        {
            this.Size = size;
            this.Description = GetSizeDescription(size);
        }

        private string GetSizeDescription(PrintSize size)
        {
            // Labels follow the enum names, with inches and centimetres in upper case, for example
            // Size85Inx11In becomes "8.5INX11IN". An unlisted value shows the 8x10 inch label
            // while Size keeps the real value.
            switch (size)
            {
                case PrintSize.Size8Inx10In:
                    return "8INX10IN";
                case PrintSize.Size85Inx11In:
                    return "8.5INX11IN";
                case PrintSize.Size10Inx12In:
                    return "10INX12IN";
                case PrintSize.Size10Inx14In:
                    return "10INX14IN";
                case PrintSize.Size11Inx14In:
                    return "11INX14IN";
                case PrintSize.Size11Inx17In:
                    return "11INX17IN";
                case PrintSize.Size14Inx14In:
                    return "14INX14IN";
                case PrintSize.Size14Inx17In:
                    return "14INX17IN";
                case PrintSize.Size24Cmx24Cm:
                    return "24CMX24CM";
                case PrintSize.Size24Cmx30Cm:
                    return "24CMX30CM";
                case PrintSize.SizeA4:
                    return "A4";
                case PrintSize.SizeA3:
                    return "A3";
                default:
                    return "8INX10IN";
            }
        }
    }

    /// <summary>
    /// 存储目的地
    /// </summary>
    public class StoreDestinationViewModel : ViewModel
    {
        /// <summary>
        /// 存储目的地
        /// </summary>
        public StoreDestinationEnum StoreDestination { get; private set; }



        public StoreDestinationViewModel(StoreDestinationEnum storeDestination)
        {
            this.StoreDestination = storeDestination;
            this.Description = GetSizeDescription(StoreDestination);
        }

        /// <summary>
        /// Returns the display text for the destination. USB is shown as is and the rest go through
        /// Translate, except the fallback "HDD", which is returned untranslated for unlisted
        /// values.
        /// </summary>
        private string GetSizeDescription(StoreDestinationEnum storeDestination)
        {
            switch (storeDestination)
            {
                case StoreDestinationEnum.Hdd:
                    return "HDD".Translate();
                case StoreDestinationEnum.Usb:
                    return "USB";
                case StoreDestinationEnum.FileServer:
                    return "FileServer".Translate();
                case StoreDestinationEnum.DICOMImageServer:
                    return "DICOMImageServer".Translate();
                case StoreDestinationEnum.FTP:
                    return "FTP".Translate();
                case StoreDestinationEnum.RDsServer:
                    return "RdServer".Translate();
                default:
                    return "HDD";
            }
        }

    }
}
