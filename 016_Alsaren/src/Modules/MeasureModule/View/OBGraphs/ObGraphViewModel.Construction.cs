// Written for the build: the constructor the OB graph's view model (ObGraphViewModel.cs) does not hold, though its
// read-only printer selector, commands, choices and lists are used throughout and its handlers wait to be wired (the
// 015 OBGraph window creates a fresh one each time it opens and disposes the old). As the worksheet window does: the
// lists, the save/save-to-USB/print commands on their handlers, the curve and bar types and the growth-table authors
// (the measure module's fetal growth tables, less the ones on hold) as choices, the OB printer selector, the USB
// volume watch that Dispose undoes, then the running exam's scans and OB information (Initialize).
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.View.WorkSheets;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Modules.MeasureModule.View.OBGraphs
{
    public partial class ObGraphViewModel
    {
        public ObGraphViewModel()
        {
            ScanNodes = new ReadOnlyObservableCollection<ScanNodeInfoVM>(_scanNodes);
            FetusIndexes = new ReadOnlyObservableCollection<int>(_fetusIndexes);
            FetalGrowthViews = new ObservableCollection<FetalGrowthView>();
            GestationalAgeOrigins = new ObservableCollection<GestationalAgeOrigin>();

            SaveCommand = new ButtonCommand("Save", OnExecuteSaveCommand, OnCanExecuteSaveCommand, "Save") { Icon = IconEnum.Save };
            SaveToUsbCommand = new ButtonCommand("SaveToUsb", OnExecuteSaveToUsbCommand, OnCanExecuteSaveToUsbCommand, "SaveToUsb") { Icon = IconEnum.Usb };
            PrintCommand = new ButtonCommand("Print", OnPrintCommandExecuted, OnPrintCommandCanExecuted, "Print") { Icon = IconEnum.Print };
            UpdateGAByGaCommand = new Command("UpdateGAByGa", OnUpdateGAByGACommandExecuted);

            CurveTypes = new ChoicesViewModel<SelectionItem>("CurveTypes");
            CurveTypes.SelectItemChanged += OnCurveTypesCommandExecuted;
            BarTypes = new ChoicesViewModel<SelectionItem>("BarTypes");
            BarTypes.SelectItemChanged += OnBarTypesCommandExecuted;
            var authors = ServiceManager.Instance.GetService<IMeasureService>().ObstetricDataProvider
                .GetTableAuthors(OBTableCategory.FG).Where(x => !ExcludeTables.Contains(x)).Select(x => new SelectionItem(x));
            FetalGrowthTables = new ChoicesViewModel<SelectionItem>("FetalGrowthTables", 0, authors);
            FetalGrowthTables.SelectItemChanged += FetalGrowthTablesOnSelectItemChanged;

            _printerSelector = new PrinterSelectorViewModel(ObPrinterKeyName, false);
            _printerSelector.PrinterSelectionChanged += PrinterSelectorOnPrinterSelectionChanged;

            var manager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (manager != null)
            {
                manager.StorageVolumeChanged += OnStorageVolumeChanged;
            }

            Initialize();
        }
    }
}
