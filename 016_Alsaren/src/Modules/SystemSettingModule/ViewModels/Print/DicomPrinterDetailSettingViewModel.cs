/*
 * Edits a DICOM printer configuration. The constructor builds selectable lists of every PrintSize
 * and PrintOrienation value and preselects the entries that match the given configuration.
 * GetPrintConfiguration then builds a new DicomPrintConfiguration from the current selections,
 * together with the printer name, format and flags held by the base view model.
 */
using System;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.Dicom.Print;
using Alsaren.Modules.PrintModule;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Print
{
    public class DicomPrinterDetailSettingViewModel : PrinterDetailSettingViewModel
    {
        public PrintOrienationViewModel Orienation { get; set; }
        public IReadableList<PrintOrienationViewModel> OrienationList { get; private set; }

        public PrintSizeViewModel Size { get; set; }
        public IReadableList<PrintSizeViewModel> SizeList { get; private set; }

        //构造读取dicom打印配置
        public DicomPrinterDetailSettingViewModel(DicomPrintConfiguration printConfiguration)
            : base(printConfiguration)
        {
            // The parameter is already typed DicomPrintConfiguration, so this cast yields null
            // only when null was passed, and that case raises InvalidDataException.
            var dicomConfigration = printConfiguration as DicomPrintConfiguration;
            if (dicomConfigration == null)
                throw new InvalidDataException();

            NotificationList<PrintSizeViewModel> notifinationSizeList = new NotificationList<PrintSizeViewModel>();
            // Creates one view model per enum member, in the order Enum.GetValues returns them, so
            // the list always offers every defined size.
            foreach (var size in Enum.GetValues(typeof(PrintSize)))
            {
                var printSizeViewModel = new PrintSizeViewModel((PrintSize)size);
                notifinationSizeList.Add(printSizeViewModel);
            }
            SizeList = notifinationSizeList;

            NotificationList<PrintOrienationViewModel> notifinationOrienationList = new NotificationList<PrintOrienationViewModel>();
            foreach (var orientation in Enum.GetValues(typeof(PrintOrienation)))
            {
                var orientationViewModel = new PrintOrienationViewModel((PrintOrienation)orientation);
                notifinationOrienationList.Add(orientationViewModel);
            }
            OrienationList = notifinationOrienationList;

            // FirstOrDefault gives null when the stored value matches no member.
            // GetPrintConfiguration reads Size.Size and Orienation.Orienation, so both selections
            // must be non-null before it is called.
            Size = notifinationSizeList.FirstOrDefault(p => p.Size == dicomConfigration.Size);
            Orienation = notifinationOrienationList.FirstOrDefault(p => p.Orienation == dicomConfigration.Orienation);
        }


        //返回dicom打印配置
        public override PrintConfiguration GetPrintConfiguration()
        {
            // Builds a fresh configuration on each call instead of changing the object given to
            // the constructor, unwrapping each selected view model to its underlying value.
            return new DicomPrintConfiguration(printerName: PrinterName)
            {
                Format = Format.Format,
                Size = Size.Size,
                Orienation = Orienation.Orienation,
                IncludingPatientInfoOnSnapshot = this.IncludingPatientInfoOnSnapshot,
                NeedSaveData = this.NeedSaveData,
            };
        }
    }
}
