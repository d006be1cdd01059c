/*
 * Drives the obstetric growth graph screen. It loads the current exam's non-empty scan nodes and
 * its PatientOBInfo, works out gestational age (GA) and due date (EDD) from both clinical data and
 * the averaged ultrasound of the selected fetus, and builds the curve or bar graph views the user
 * picks. A change of scan node, fetus index or OB info calls UpdateGAEDD, which sets the clinical
 * and ultrasound values; whichever source GestationAgeOrigin picks feeds GestationAgeInDays, and
 * each change of that value notifies every view. Three ProcessingBreaker fields pause GA
 * recalculation, write-back to PatientOBInfo and view refreshes while batches of setters run, and
 * the batches in Initialize, UploadOBInfo and OnSelectedScanInfoChanged end with one explicit
 * recompute or refresh. The current graph can also be saved into the exam as a clip image, written
 * as a PNG to a USB volume, or printed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Utilities;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Enums;
using System.Globalization;
using System.IO;
using System.Windows.Threading;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.Dicom.Print;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.WorkSheets;
using Alsaren.Modules.PrintModule;



using Alsaren.Modules.SystemSettingModule.ViewModels.Print;

namespace Alsaren.Modules.MeasureModule.View.OBGraphs
{
    /// <summary>
    /// Provide OB graph view's business logic, control the UI part
    /// </summary>
    public partial class ObGraphViewModel : ModalUiViewModel, IDisposable
    {
        // On hold tables temporarily.
        private static readonly string[] ExcludeTables = { "Nelson", "Robinson", "Yarkoni" };

        internal const int DaysOfWeek = 7;

        private const string ObPrinterKeyName = "ObPrinter";

        /// <summary>
        /// Names of PatientOBInfo properties whose change notifications make
        /// OnObInfoPropertyChanged download the OB info again; changes to any other property are
        /// ignored.
        /// </summary>
        private static readonly string[] _obinfoRelativeProperties =
        {
            "FetusNumber",
            "GestationalAge",
            "GestationalAgeOrigin",
            "LMP",
            "BBT"
        };

        private string _fetalPosition;
        private bool _isFetusSelectionEnabled;
        private string _placenta;

        /// <summary>
        /// Backing store for ScanNodes, filled by Initialize with only the non-empty scan nodes of
        /// the current exam; SelectedScanNode accepts only members of this list or null.
        /// </summary>
        private readonly ObservableCollection<ScanNodeInfoVM> _scanNodes = new ObservableCollection<ScanNodeInfoVM>();
        private CurveGraph _editingCurveGraph;
        private string _selectedGraphType;
        private int _selectedFetusIndex;
        private bool _canEditPuerperantInfo;
        /// <summary>
        /// Zero-based fetus indexes 0 to FetusNumber - 1, rebuilt by the FetusNumber setter;
        /// SelectedFetusIndex rejects any value not in this list.
        /// </summary>
        private readonly ObservableCollection<int> _fetusIndexes = new ObservableCollection<int>();

        private int? _gaByClinical;
        /// <summary>
        /// Number of views made by the last single, dual or quad curve layout. Zero means the next
        /// such layout clears FetalGrowthViews and builds from scratch; any other value lets
        /// InitializeFetalGrowthViews add or remove only the difference.
        /// </summary>
        private int _oldCurveCount;
        private GestationalAgeOrigin _clinicalGaOrigin;
        private int _fetusNumber;
        private PatientOBInfo _puerperantInfo;
        private ScanNodeInfoVM _selectedScanNode;
        private string _gestationalAgeTitle;
        private string _estimateDueDateTitle;
        /// <summary>
        /// While paused, UpdateGAEDD returns at once, so batches of setters do not recompute GA and
        /// EDD from half-updated state.
        /// </summary>
        private readonly ProcessingBreaker _gaUpdateBreaker = new ProcessingBreaker();
        /// <summary>
        /// While paused, UploadOBInfo returns at once; DownloadOBInfo holds it so that values being
        /// copied in are not written back into PatientOBInfo.
        /// </summary>
        private readonly ProcessingBreaker _uploadObInfoBreaker = new ProcessingBreaker();
        /// <summary>
        /// While paused, RefreshFetalGrowthViews does nothing; OnSelectedScanInfoChanged holds it
        /// around its recompute.
        /// </summary>
        private readonly ProcessingBreaker _refreshFetalGrowthViewsBreaker = new ProcessingBreaker();
        private DateTime? _bbt;
        private DateTime? _lmp;
        private DateTime? _estimateDueDate;
        private DateTime? _estimateDueDateByClinical;
        private int? _gaByUs;
        private DateTime? _estimateDueDateByUs;
        private GestationalAgeOrigin _gestationAgeOrigin;
        /// <summary>
        /// Holds -1 when the active GA source has no value, because both GA setters and
        /// OnGestationalAgeOriginChanged map null to -1.
        /// </summary>
        private int _gestationAgeInDays;

        /// <summary>
        /// ScanNodeInfoVM view model
        /// </summary>
        public ReadOnlyObservableCollection<ScanNodeInfoVM> ScanNodes { get; private set; }

        public ScanNodeInfoVM SelectedScanNode
        {
            get { return _selectedScanNode; }
            set
            {
                // A value that is not in the list (and not null) is ignored. PropertyChanged is
                // still raised, so a bound selector re-reads and shows the node that was kept.
                if (_selectedScanNode != value && (_scanNodes.Contains(value) || value == null))
                {
                    _selectedScanNode = value;
                    // Switching nodes changes the ultrasound GA source, because UpdateGAEDD reads
                    // the fetus data from the selected node.
                    OnSelectedScanInfoChanged();
                }
                RaisePropertyChanged(() => SelectedScanNode);
            }
        }

        /// <summary>
        /// Editing curve that was UI control about
        /// </summary>
        public CurveGraph EditingCurveGraph
        {
            get { return _editingCurveGraph; }
            set
            {
                // Compared by reference, so a different CurveGraph instance always replaces the
                // current one and raises the notification.
                if (!ReferenceEquals(_editingCurveGraph, value))
                {
                    _editingCurveGraph = value;
                    RaisePropertyChanged(() => EditingCurveGraph);
                }
            }
        }

        /// <summary>
        /// List for fetal growth view
        /// </summary>
        public ObservableCollection<FetalGrowthView> FetalGrowthViews { get; private set; }

        /// <summary>
        /// Fetal position that OB graph displayed
        /// </summary>
        public string FetalPosition
        {
            get { return _fetalPosition; }
            set
            {
                _fetalPosition = value;
                RaisePropertyChanged(() => FetalPosition);
            }
        }

        /// <summary>
        /// Placenta that OB graph displayed
        /// </summary>
        public string Placenta
        {
            get { return _placenta; }
            set
            {
                _placenta = value;
                RaisePropertyChanged(() => Placenta);
            }
        }

        /// <summary>
        /// Fetus selection whether can be setting or not
        /// </summary>
        public bool IsFetusSelectionEnabled
        {
            get { return _isFetusSelectionEnabled; }
            private set
            {
                _isFetusSelectionEnabled = value;
                RaisePropertyChanged(() => IsFetusSelectionEnabled);
            }
        }


        /// <summary>
        /// Set in Initialize to true only while the exam is not closed. It gates every write in
        /// UploadOBInfo and is the whole can-execute rule of the save command.
        /// </summary>
        public bool CanEditPuerperantInfo
        {
            get { return _canEditPuerperantInfo; }
            private set
            {
                if (_canEditPuerperantInfo != value)
                {
                    _canEditPuerperantInfo = value;
                    RaisePropertyChanged(() => CanEditPuerperantInfo);
                }
            }
        }


        public ButtonCommand SaveCommand { get; private set; }

        public ButtonCommand SaveToUsbCommand { get; private set; }

        private readonly PrinterSelectorViewModel _printerSelector;

        /// <summary>
        /// PrinterInfo and ConfigDetailCommand only pass through from the printer selector and have
        /// no fields of their own, so PrinterSelectorOnPrinterSelectionChanged raises their
        /// notifications by hand.
        /// </summary>
        public PrinterInfoViewModel PrinterInfo { get { return _printerSelector.PrinterInfo; } }

        public ButtonCommand ConfigDetailCommand { get { return _printerSelector.ConfigDetailCommand; } }

        public ButtonCommand PrintCommand { get; private set; }

        /// <summary>
        /// Curve and bar choices exclude each other: picking an item in one list clears the other
        /// list's selection before the views are rebuilt.
        /// </summary>
        public ChoicesViewModel<SelectionItem> CurveTypes { get; private set; }

        public ChoicesViewModel<SelectionItem> BarTypes { get; private set; }

        public ChoicesViewModel<SelectionItem> FetalGrowthTables { get; private set; }

        /// <summary>
        /// Selected table that OB graph displayed
        /// </summary>
        public string SelectedGraphType
        {
            get { return _selectedGraphType; }
            private set
            {
                // Holds the enum member name of the curve or bar layout last built by
                // InitializeFetalGrowthViews.
                if (_selectedGraphType != value)
                {
                    _selectedGraphType = value;
                    RaisePropertyChanged(() => SelectedGraphType);
                }
            }
        }


        /// <summary>
        /// Gets/sets the fetus number.
        /// </summary>
        /// <value>
        /// The fetus number.
        /// </value>
        /// <remarks>Indexes rebuilt accordingly</remarks>
        public int FetusNumber
        {
            get { return _fetusNumber; }
            private set
            {
                // Example: going from 3 fetuses to 2 while fetus 2 is selected rebuilds the
                // indexes as {0, 1}, resets the selection to 0, then refreshes the graph type
                // lists and rebuilds the views for the new count.
                if (_fetusNumber != value)
                {
                    _fetusNumber = value;
                    _fetusIndexes.Clear();
                    for (var i = 0; i < _fetusNumber; i++)
                    {
                        _fetusIndexes.Add(i);
                    }

                    if (!_fetusIndexes.Contains(SelectedFetusIndex))
                    {
                        // The reset runs before the views are rebuilt, so single-fetus layouts
                        // created next get an index that exists.
                        SelectedFetusIndex = 0;
                    }
                    // Multifetal compare and parallel layouts are offered only when more than one
                    // fetus is recorded.
                    InitializeGraphTypeSelection(_fetusNumber > 1);
                    InitializeFetalGrowthViews();
                }
            }
        }

        public ReadOnlyObservableCollection<int> FetusIndexes { get; private set; }

        public int SelectedFetusIndex
        {
            get { return _selectedFetusIndex; }
            set
            {
                // Indexes outside _fetusIndexes and repeats of the current index are ignored. Each
                // view is told the new fetus first, then GA and EDD are recomputed, because the
                // ultrasound GA is read per fetus.
                if (_selectedFetusIndex != value && _fetusIndexes.Contains(value))
                {
                    _selectedFetusIndex = value;
                    foreach (var fetalGrowthView in FetalGrowthViews)
                    {
                        fetalGrowthView.UpdateFetusIndex(_selectedFetusIndex);
                    }
                    UpdateGAEDD();
                    RaisePropertyChanged(() => SelectedFetusIndex);
                }
            }
        }

        public DateTime ExamDate { get; private set; }


        /// <summary>
        /// Takes a GA in days typed by the user and stores it as a directly entered clinical GA;
        /// see OnUpdateGAByGACommandExecuted.
        /// </summary>
        public Command UpdateGAByGaCommand { get; private set; }

        public DateTime? BBT
        {
            get { return _bbt; }
            private set
            {
                if (_bbt != value)
                {
                    _bbt = value;
                    RaisePropertyChanged(() => BBT);
                }
            }
        }

        public DateTime? LMP
        {
            get { return _lmp; }
            private set
            {
                if (_lmp != value)
                {
                    _lmp = value;
                    RaisePropertyChanged(() => LMP);
                }
            }
        }

        /// <summary>
        /// Swaps the old clinical origin for the new one at position 0 of GestationalAgeOrigins, so
        /// the list keeps one clinical entry plus AverageUS. The insert must come before the
        /// assignment below, because the GestationAgeOrigin setter ignores origins that are not in
        /// the list.
        /// </summary>
        public GestationalAgeOrigin ClinicalGAOrigin
        {
            get { return _clinicalGaOrigin; }
            private set
            {
                if (_clinicalGaOrigin != value)
                {
                    GestationalAgeOrigins.Remove(_clinicalGaOrigin);
                    GestationalAgeOrigins.Insert(0, value);
                    _clinicalGaOrigin = value;
                    // The US selection is left alone, so a change in clinical dates does not
                    // switch the displayed GA source away from ultrasound; the titles still
                    // follow the new clinical origin.
                    if (GestationAgeOrigin != GestationalAgeOrigin.AverageUS)
                    {
                        GestationAgeOrigin = value;
                    }
                    else
                    {
                        OnGestationalAgeOriginChanged();
                    }
                    RaisePropertyChanged(() => ClinicalGAOrigin);
                    // IsShowBBTTitle has no setter and is computed from ClinicalGAOrigin, so its
                    // notification must be raised here.
                    RaisePropertyChanged(() => IsShowBBTTitle);
                }
            }
        }

        /// <summary>
        /// Feeds GestationAgeInDays only while a clinical origin is displayed; a null GA becomes -1
        /// there.
        /// </summary>
        public int? GAByClinical
        {
            get { return _gaByClinical; }
            private set
            {
                if (_gaByClinical != value)
                {
                    _gaByClinical = value;
                    if (GestationAgeOrigin != GestationalAgeOrigin.AverageUS)
                    {
                        GestationAgeInDays = _gaByClinical ?? -1;
                    }
                    RaisePropertyChanged(() => GAByClinical);
                }
            }
        }

        /// <summary>
        /// 临床要求显示使用: 手动输入藏宝仓，计算得出的 Clinical EDD 
        /// </summary>
        public DateTime? EstimateDueDateByClinical
        {
            get { return _estimateDueDateByClinical; }
            private set
            {
                if (_estimateDueDateByClinical != value)
                {
                    _estimateDueDateByClinical = value;
                    if (GestationAgeOrigin != GestationalAgeOrigin.AverageUS)
                    {
                        EstimateDueDate = _estimateDueDateByClinical;
                    }
                    RaisePropertyChanged(() => EstimateDueDateByClinical);
                }
            }
        }

        public bool IsShowBBTTitle
        {
            get { return ClinicalGAOrigin == GestationalAgeOrigin.BBT; }
        }

        /// <summary>
        /// US 
        /// </summary>
        public int? GAByUs
        {
            get { return _gaByUs; }
            private set
            {
                if (_gaByUs != value)
                {
                    _gaByUs = value;
                    if (GestationAgeOrigin == GestationalAgeOrigin.AverageUS)
                    {
                        GestationAgeInDays = _gaByUs ?? -1;
                    }
                    RaisePropertyChanged(() => GAByUs);
                }
            }
        }

        /// <summary>
        /// US时获得预计的EDD
        /// </summary>
        public DateTime? EstimateDueDateByUS
        {
            get { return _estimateDueDateByUs; }
            private set
            {
                if (_estimateDueDateByUs != value)
                {
                    _estimateDueDateByUs = value;
                    RaisePropertyChanged(() => EstimateDueDateByUS);
                }
            }
        }

        /// <summary>
        /// /Gestational Age Origin 集合
        /// </summary>
        public ObservableCollection<GestationalAgeOrigin> GestationalAgeOrigins { get; private set; }

        /// <summary>
        /// Gets/sets the gestation age origin.
        /// </summary>
        /// <value>
        /// The gestation age origin.
        /// </value>
        public GestationalAgeOrigin GestationAgeOrigin
        {
            get { return _gestationAgeOrigin; }
            set
            {
                // Values missing from GestationalAgeOrigins are dropped silently, so the list has
                // to be filled before an origin is assigned.
                if (_gestationAgeOrigin != value && GestationalAgeOrigins.Contains(value))
                {
                    _gestationAgeOrigin = value;
                    OnGestationalAgeOriginChanged();
                    RaisePropertyChanged(() => GestationAgeOrigin);
                }
            }
        }

        /// <summary>
        /// Gets/sets the gestation age in days.
        /// </summary>
        /// <value>
        /// The gestation age in days.
        /// </value>
        public int GestationAgeInDays
        {
            get { return _gestationAgeInDays; }
            private set
            {
                // Each real change notifies every fetal growth view, unless a scan node switch has
                // refreshes paused.
                if (_gestationAgeInDays != value)
                {
                    _gestationAgeInDays = value;
                    RefreshFetalGrowthViews();
                    RaisePropertyChanged(() => GestationAgeInDays);
                }
            }
        }

        /// <summary>
        /// EDD
        /// </summary>
        public DateTime? EstimateDueDate
        {
            get { return _estimateDueDate; }
            private set
            {
                if (_estimateDueDate != value)
                {
                    _estimateDueDate = value;
                    RaisePropertyChanged(() => EstimateDueDate);
                }
            }
        }

        /// <summary>
        /// Gestational Age Title
        /// </summary>
        public string GestationalAgeTitle
        {
            get { return _gestationalAgeTitle; }
            private set
            {
                if (!String.Equals(_gestationalAgeTitle, value))
                {
                    _gestationalAgeTitle = value;
                    RaisePropertyChanged(() => GestationalAgeTitle);
                }
            }
        }

        /// <summary>
        /// EstimateDueDate Title
        /// </summary>
        public string EstimateDueDateTitle
        {
            get { return _estimateDueDateTitle; }
            private set
            {
                if (!String.Equals(_estimateDueDateTitle, value))
                {
                    _estimateDueDateTitle = value;
                    RaisePropertyChanged(() => EstimateDueDateTitle);
                }
            }
        }

        /// <summary>
        /// Called when the selector picks another printer. Besides the pass-through properties, the
        /// print command's can-execute is re-evaluated, since it depends on the printer name.
        /// </summary>
        private void PrinterSelectorOnPrinterSelectionChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => PrinterInfo);
            RaisePropertyChanged(() => ConfigDetailCommand);
            PrintCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Parameters that are not a boxed int are ignored. The GA is written with origin None,
        /// meaning a directly entered value.
        /// </summary>
        private void OnUpdateGAByGACommandExecuted(object obj)
        {
            if (obj is int)
            {
                var gaInDays = (int)obj;
                UploadOBInfo(GestationalAgeOrigin.None, null, gaInDays);
                // If the write was refused (for example an invalid GA or a closed exam),
                // GAByClinical keeps its old value and its setter raises nothing, so it is raised
                // here to make the edit field show the stored value again.
                if (gaInDays != GAByClinical)
                {
                    RaisePropertyChanged(() => GAByClinical);
                }
            }
        }

        /// <summary>
        /// Does nothing while a scan node switch holds the breaker; OnSelectedScanInfoChanged calls
        /// it again once the pause ends.
        /// </summary>
        void RefreshFetalGrowthViews()
        {
            if (_refreshFetalGrowthViewsBreaker.Paused)
            {
                return;
            }

            foreach (var growthView in FetalGrowthViews)
            {
                growthView.OnGestationalAgeChanged();
            }
        }

        /// <summary>
        /// Loads everything for the screen from the running exam. The order matters: scan nodes,
        /// then OB info, then the origin list, then the fetus index.
        /// </summary>
        private void Initialize()
        {
            // GA/EDD recalculation is paused for all of Initialize, so that setting the scan node,
            // OB info, origins and fetus index does not recompute with half-loaded state; it is
            // computed once the pause ends.
            using (_gaUpdateBreaker.PauseProcessing())
            {
                _scanNodes.Clear();
                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();

                // With no current exam, the service is asked to make one available; the exam is
                // then used without a further null check.
                if (runningExam.CurrentExam == null)
                {
                    runningExam.EnsureCurrentExamAvailable(false);
                }
                var exam = runningExam.CurrentExam;
                ExamDate = exam.ExamDate;
                var currentScanNodeId = string.Empty;
                CanEditPuerperantInfo = !exam.IsClosed;
                // Empty scan nodes are skipped, so only nodes with data can be selected.
                foreach (var node in exam.ScanNodes.OfType<ScanNode>().Where(node => !node.IsEmpty))
                {
                    _scanNodes.Add(new ScanNodeInfoVM(node));
                }
                if (_scanNodes.Count > 0)
                {
                    // The current scan node id is looked up only when at least one node exists;
                    // otherwise it stays empty and nothing matches.
                    currentScanNodeId = ScanNodeContext.GetCurrentScanNodeId(exam);
                }
                // Node names are matched against the current id. With no match the last node is
                // used, and with no nodes at all the selection becomes null.
                SelectedScanNode = _scanNodes.FirstOrDefault(x => x.Name == currentScanNodeId) ?? _scanNodes.LastOrDefault();

                _puerperantInfo = exam.OBInfo;
                // Later edits to the OB info, such as those written by UploadOBInfo, come back
                // through this handler; Dispose detaches it.
                _puerperantInfo.PropertyChanged += OnObInfoPropertyChanged;
                // Sets FetusNumber, LMP, BBT and ClinicalGAOrigin, which can rebuild the graph
                // views and the origin list.
                DownloadOBInfo();

                // The ClinicalGAOrigin setter inside DownloadOBInfo has already inserted into this
                // list, so it is cleared and rebuilt to exactly two entries.
                GestationalAgeOrigins.Clear();
                GestationalAgeOrigins.Add(ClinicalGAOrigin);
                GestationalAgeOrigins.Add(GestationalAgeOrigin.AverageUS);
                // The clinical origin is the origin shown first; the user can switch to AverageUS
                // later.
                GestationAgeOrigin = ClinicalGAOrigin;

                var measureService = ServiceManager.Instance.GetService<IMeasureService>();
                // Taken from the measure service's obstetric data provider; ignored if it is not
                // below FetusNumber.
                SelectedFetusIndex = measureService.ObstetricDataProvider.SelectedFetusIndex;
            }
            // The single GA and EDD computation for the whole load, run after the pause has ended.
            UpdateGAEDD();
        }

        /// <summary>
        /// 从OB中下载 LMP,BBT,GAInDays
        /// 将 <see cref="PatientOBInfo"/>的LMP，BBT，GestationalAge下载到ObGraphViewModel的LMP，BBT，GestationalAgeInDays
        /// </summary>
        private void DownloadOBInfo()
        {
            // Copies fetus count, LMP, BBT and clinical origin from PatientOBInfo into this view
            // model, with write-back paused.
            using (_uploadObInfoBreaker.PauseProcessing())
            {
                // A missing fetus count is treated as one fetus.
                FetusNumber = _puerperantInfo.FetusNumber ?? 1;
                LMP = _puerperantInfo.LMP;
                BBT = _puerperantInfo.BBT;

                // AverageUS is already the second fixed entry of GestationalAgeOrigins, so a
                // stored AverageUS origin is mapped to None and is not used as the clinical
                // origin.
                if (_puerperantInfo.GestationalAgeOrigin == GestationalAgeOrigin.AverageUS)
                {
                    ClinicalGAOrigin = GestationalAgeOrigin.None;
                }
                else
                {
                    ClinicalGAOrigin = _puerperantInfo.GestationalAgeOrigin;
                }
            }
        }

        /// <summary>
        /// 将 更新ObGraphViewModel的值到PatientOBInfo：FetusNumber ，GestationalAge，GestationalAgeOrigin，LMP，BBT
        /// </summary>
        public void UploadOBInfo(GestationalAgeOrigin gestationalAgeOrigin, DateTime? lmpbbt, int gaInDays = -1)
        {
            // Returns without writing or recomputing while DownloadOBInfo is copying values in.
            if (_uploadObInfoBreaker.Paused)
            {
                return;
            }

            // GA recalculation is paused while writing, because each assignment raises
            // PatientOBInfo change notifications; it runs once the writing is done.
            using (_gaUpdateBreaker.PauseProcessing())
            {

                // With no OB info or a closed exam nothing is written, but GA and EDD are still
                // recomputed below.
                if (_puerperantInfo != null && CanEditPuerperantInfo)
                {
                    switch (gestationalAgeOrigin)
                    {
                        // None carries a GA in days typed directly; it is stored only when
                        // PatientUtilities.IsValidGA accepts it.
                        case GestationalAgeOrigin.None:
                            if (PatientUtilities.IsValidGA(gaInDays))
                            {
                                _puerperantInfo.GestationalAge = gaInDays;
                            }
                            break;
                        // For LMP and BBT a null date is written too, which clears the stored
                        // date.
                        case GestationalAgeOrigin.LMP:
                            _puerperantInfo.LMP = lmpbbt;
                            break;
                        case GestationalAgeOrigin.BBT:
                            _puerperantInfo.BBT = lmpbbt;
                            break;
                        // Nothing is stored for AverageUS, because the ultrasound GA is read from
                        // the scan nodes.
                        case GestationalAgeOrigin.AverageUS:
                            break;
                    }
                }
            }
            // Runs after the pause so that all the written values are seen in one recompute.
            UpdateGAEDD();
        }

        /// <summary>
        /// Keeps this view model in step when PatientOBInfo is changed, whether by UploadOBInfo or
        /// by other code holding the same object.
        /// </summary>
        private void OnObInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_obinfoRelativeProperties.Contains(e.PropertyName))
            {
                DownloadOBInfo();
            }
        }

        private bool OnCanExecuteSaveCommand(object arg)
        {
            return CanEditPuerperantInfo;
        }

        /// <summary>
        /// Every view is told to reload its table; a null selection does nothing.
        /// </summary>
        private void FetalGrowthTablesOnSelectItemChanged(object sender, EventArgs e)
        {
            if (FetalGrowthTables.SelectedValue != null)
            {
                foreach (var fetalGrowthView in FetalGrowthViews)
                {
                    fetalGrowthView.OnTableSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Converts days into gaUnit and joins the first two parts returned by
        /// UnitExtension.FormatedValue. An invalid GA or a failed conversion gives an empty string.
        /// </summary>
        internal static string ConvertGAInDaysToString(int ageInDays, Unit gaUnit)
        {
            float result;
            if (PatientUtilities.IsValidGA(ageInDays) && UnitExtension.TryConvertUnit(ageInDays, Unit.day, gaUnit, out result))
            {
                var formated = UnitExtension.FormatedValue(MeasureSettingVM.Instance.GAUnit, result, true);
                return formated[0] + formated[1];
            }
            return string.Empty;
        }

        /// <summary>
        /// For the first three members the numeric value is the number of curve graphs built (1, 2
        /// or 4). The two multifetal members must keep the highest values, because Enum.GetValues
        /// returns them last and InitializeGraphTypeSelection drops the last two for a single
        /// fetus.
        /// </summary>
        private enum CurveType
        {
            SingleCurve = 1,
            DualCurve = 2,
            QuadCurve = 4,
            MultifetalCompare = 5,
            MultifetalParallel = 6,
        }

        /// <summary>
        /// The multifetal member must stay last, since InitializeGraphTypeSelection drops the final
        /// item for a single fetus.
        /// </summary>
        private enum BarType
        {
            SingleBar = 0,
            MultifetalParallel = 1,
        }

        /// <summary>
        /// The item gets the member name and its numeric value. InitializeFetalGrowthViews parses
        /// the name back with Enum.Parse and reads the curve count from the value.
        /// </summary>
        private SelectionItem GraphTypesToSelectionItem(Enum value)
        {
            return new SelectionItem(value.ToString(), Convert.ToInt32(value));
        }

        /// <summary>
        /// Example with one fetus: curves become SingleCurve, DualCurve, QuadCurve and bars become
        /// SingleBar. Each list then ends with a null item, and the curve and bar handlers set the
        /// other list's SelectedItem to null.
        /// </summary>
        private void InitializeGraphTypeSelection(bool showMultiFetalOptions)
        {
            var curveTypeItems = Enum.GetValues(typeof(CurveType)).Cast<CurveType>()
                .Select(curve => GraphTypesToSelectionItem(curve)).ToList();
            if (!showMultiFetalOptions)
            {
                curveTypeItems.RemoveRange(curveTypeItems.Count - 2, 2);
            }
            curveTypeItems.Add(null);
            CurveTypes.UpdateItems(curveTypeItems.ToArray());

            var barTypeItems = Enum.GetValues(typeof(BarType)).Cast<BarType>()
                .Select(bar => GraphTypesToSelectionItem(bar)).ToList();
            if (!showMultiFetalOptions)
            {
                barTypeItems.RemoveAt(barTypeItems.Count - 1);
            }
            barTypeItems.Add(null);
            BarTypes.UpdateItems(barTypeItems.ToArray());

            // SingleCurve, the first curve item, is the default after each rebuild of the lists.
            CurveTypes.SelectedIndex = 0;
        }

        /// <summary>
        /// The null check also makes this a no-op when the bar handler clears the curve selection.
        /// </summary>
        private void OnCurveTypesCommandExecuted(object sender, EventArgs e)
        {
            if (CurveTypes.SelectedItem != null)
            {
                BarTypes.SelectedItem = null;
                InitializeFetalGrowthViews();
            }
        }

        private void OnBarTypesCommandExecuted(object sender, EventArgs e)
        {
            if (BarTypes.SelectedItem != null)
            {
                CurveTypes.SelectedItem = null;
                InitializeFetalGrowthViews();
            }
        }

        /// <summary>
        /// Rebuilds FetalGrowthViews from the current curve or bar choice and sets
        /// IsFetusSelectionEnabled. Multifetal layouts show every fetus, so fetus selection is
        /// turned off for them.
        /// </summary>
        private void InitializeFetalGrowthViews()
        {
            if (CurveTypes.SelectedItem != null)
            {
                var curveType = (CurveType)Enum.Parse(typeof(CurveType), CurveTypes.SelectedValue.Description);
                SelectedGraphType = curveType.ToString();
                if (curveType == CurveType.MultifetalParallel)
                {
                    IsFetusSelectionEnabled = false;
                    // Parallel layout: one CurveGraph per fetus, each showing only its own fetus
                    // index.
                    var curves = Enumerable.Range(0, FetusNumber).Select(x => new CurveGraph(this, new[] { x }, FetusNumber, x == 0));
                    FetalGrowthViews.Clear();
                    // Resetting the count makes the next single, dual or quad layout rebuild from
                    // scratch instead of reusing these graphs.
                    _oldCurveCount = 0;
                    FetalGrowthViews.AddRange(curves);
                    FetalGrowthViews[0].IsConfigWindowOpen = true;
                }
                else if (curveType == CurveType.MultifetalCompare)
                {
                    IsFetusSelectionEnabled = false;
                    FetalGrowthViews.Clear();
                    _oldCurveCount = 0;
                    // Compare layout: a single CurveGraph holding all fetus indexes.
                    FetalGrowthViews.Add(new CurveGraph(this, Enumerable.Range(0, FetusNumber), FetusNumber, false, true));
                    FetalGrowthViews[0].IsConfigWindowOpen = true;
                }
                else
                {
                    // The curve count is the enum's numeric value: 1 for single, 2 for dual, 4 for
                    // quad.
                    var curveCount = int.Parse(CurveTypes.SelectedValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    IsFetusSelectionEnabled = FetusNumber > 1;
                    // Between single, dual and quad the existing graphs are kept and only the
                    // difference is applied. Example: dual to quad gives 4 - 2 = 2 graphs added;
                    // quad to single gives 1 - 4 = -3, so the last three are removed.
                    if (_oldCurveCount == 0)
                    {
                        FetalGrowthViews.Clear();
                    }
                    else
                    {
                        curveCount -= _oldCurveCount;
                    }

                    if (curveCount > 0)
                    {
                        var selectedFetus = SelectedFetusIndex;
                        // New graphs all show the fetus selected now.
                        var curves = Enumerable.Range(0, curveCount).Select(x => new CurveGraph(this, new[] { selectedFetus }, FetusNumber, false, true));
                        FetalGrowthViews.AddRange(curves);
                    }
                    else
                    {
                        for (int i = 0; i < -curveCount; i++)
                        {
                            FetalGrowthViews.RemoveAt(FetalGrowthViews.Count - 1);
                        }
                    }
                    _oldCurveCount = FetalGrowthViews.Count;
                    // Opens the configuration window of the first graph with no Name; if every
                    // graph has a name, no window is opened.
                    var gNoneMatch = FetalGrowthViews.Cast<CurveGraph>().FirstOrDefault(x => x.Name == null);
                    if (gNoneMatch != null)
                    {
                        gNoneMatch.IsConfigWindowOpen = true;
                    }
                }
            }
            else
            {
                // Bar layouts are always rebuilt from scratch and reset the curve count, so a
                // later curve layout also starts from scratch.
                FetalGrowthViews.Clear();
                _oldCurveCount = 0;
                var barType = (BarType)Enum.Parse(typeof(BarType), BarTypes.SelectedValue.Description);
                SelectedGraphType = barType.ToString();
                if (barType == BarType.MultifetalParallel)
                {
                    IsFetusSelectionEnabled = false;
                    // Parallel bar layout: one BarGraph per fetus.
                    var growthViews = Enumerable.Range(0, FetusNumber).Select(x => new BarGraph(this, x, x == 0));
                    FetalGrowthViews.AddRange(growthViews);
                }
                else
                {
                    IsFetusSelectionEnabled = FetusNumber > 1;
                    var fetus = SelectedFetusIndex;
                    FetalGrowthViews.Add(new BarGraph(this, fetus));
                }
                // The first bar graph always opens its configuration window.
                FetalGrowthViews[0].IsConfigWindowOpen = true;
            }
        }

        /// <summary>
        /// Saves a snapshot of the graph into the current exam as the clip image named OBGraph,
        /// updates its size and submits the exam. Any exception is logged, and the status bar shows
        /// the failure text instead of the finished text.
        /// </summary>
        protected virtual void OnExecuteSaveCommand(object e)
        {
            try
            {
                var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
                runningExam.EnsureCurrentExamAvailable(false);
                var currentExam = runningExam.CurrentExam;

                var image = currentExam.GetClipImage("OBGraph");

                #region Create directory and prepare for folder properties changed

                // The new clip has the single-image layout, whose one data file is area A.
                var expectedPath = image.GetVisualDataFilePath(ReferenceAreaEnum.A, ObGraphImageType.Instance.FileExtension, null);
                // The clip's data folder is created if needed, so the empty file below can be
                // created.
                var directoryPath = Path.GetDirectoryName(expectedPath);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                // An empty target file is created before the snapshot is saved, and its handle is
                // closed at once.
                File.Create(expectedPath).Dispose();
                #endregion

                // The same snapshot call is used by the USB export and by printing.
                var snapshot = clipboardService.TakeSnapShot(SnapshotType.OBGraph, false, true);
                var obGraphImage = snapshot.GetBitmap();
                image.SavePreviewImages(obGraphImage, true);

                #region Calculate image file size
                var fileOperator = clipboardService.ImageFileOperator;
                // Lengths of the clip's image files that exist on disk are added to ImageSize, on
                // top of the value it already held.
                foreach (var path in fileOperator.GetAllImageFiles(image))
                {
                    if (File.Exists(path))
                    {
                        image.ImageSize += new FileInfo(path).Length;
                    }
                }
                #endregion

                var examManager = ServiceManager.Instance.GetService<Modules.ArchiveModule.IPatientManager>();
                // Persists the exam with the new clip image and its size.
                examManager.SubmitChange(currentExam);

                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("SaveOBGraphToHddFinished");
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("{0}", ex);
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("OBGraphSaveFailed");
            }
        }

        /// <summary>
        /// Writes the snapshot as a PNG into the patient's folder on the first USB volume returned
        /// by the device manager. Failures are logged and reported in the status bar.
        /// </summary>
        private void OnExecuteSaveToUsbCommand(object e)
        {
            // CanExecute is checked again because the drive may have been removed after the button
            // was enabled.
            if (!((System.Windows.Input.ICommand)SaveToUsbCommand).CanExecute(null))
            {
                return;
            }

            try
            {
                var manager = ServiceManager.Instance.GetService<IDeviceManager>();
                var volume = manager.RetrieveStorageVolume(StorageVolumeType.USB);
                if (volume == null)
                {
                    ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("OBGraphUsbMissing");
                    return;
                }
                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();

                // Without a current patient, a fresh PatientInfo is used to name the folder.
                var patient = runningExam.CurrentPatient ?? new PatientInfo(Guid.Empty);
                var path = Path.Combine(volume.RootDirectory.FullName,
                    PatientUtilities.GetPatientDataFolder(patient));
                // The "({0})" pattern is passed so that an existing OB.png is not overwritten but
                // a unique name is made.
                string filePath = Utility.GenerateUniqueFilePath(path, "OB.png", "({0})");

                var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
                var snapshot = clipboardService.TakeSnapShot(SnapshotType.OBGraph, false, true);
                var obGraphImage = snapshot.GetBitmap();
                SaveImageToFile(obGraphImage, filePath);

                // Waits for the removable drive to become idle before success is reported.
                manager.WaitForRemovalbeDriveIdle(volume.Name, 100, 50);
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = string.Format(TranslateHelper.Translate("OBGraphSaved"), filePath);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("{0}", ex);
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("OBGraphSaveFailed");
            }
        }

        /// <summary>
        /// Enabled while at least one USB volume is known; OnStorageVolumeChanged re-raises this
        /// when USB volumes change.
        /// </summary>
        private bool OnCanExecuteSaveToUsbCommand(object arg)
        {
            var manager = ServiceManager.Instance.GetService<IDeviceManager>();
            return manager != null && manager.RetrieveStorageVolumes(StorageVolumeType.USB).Count > 0;
        }

        private void OnStorageVolumeChanged(object sender, Alsaren.Services.StorageVolumeService.CustomEventArgs.StorageVolumeEventArgs e)
        {
            if (e.StorageVolumeType == StorageVolumeType.USB)
            {
                SaveToUsbCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Encodes one frame as PNG. FileMode.Create overwrites an existing file, the buffer is
        /// 1024 * 1024 * 32 = 33,554,432 bytes, and WriteThrough asks the OS to write through its
        /// cache to the device.
        /// </summary>
        protected void SaveImageToFile(BitmapSource image, string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite,
                                     FileShare.ReadWrite, 1024 * 1024 * 32, FileOptions.WriteThrough))
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // Detaches the USB change handler and the OB info handler. _puerperantInfo is used
            // without a check, so Initialize must have run first.
            var manager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (manager != null)
            {
                manager.StorageVolumeChanged -= OnStorageVolumeChanged;
            }

            _puerperantInfo.PropertyChanged -= OnObInfoPropertyChanged;
        }

        /// <summary>
        /// Titles always name the clinical origin. GA and EDD are copied from the selected source,
        /// with a missing GA shown as -1.
        /// </summary>
        private void OnGestationalAgeOriginChanged()
        {
            var clinicalOrigin = TranslateHelper.Translate(ClinicalGAOrigin.GetDescription());
            GestationalAgeTitle = String.Format("{0}({1})", TranslateHelper.Translate("GA"), clinicalOrigin);
            EstimateDueDateTitle = String.Format("{0}({1})", TranslateHelper.Translate("EDD"), clinicalOrigin);
            if (GestationAgeOrigin == GestationalAgeOrigin.AverageUS)
            {
                EstimateDueDate = EstimateDueDateByUS;
                GestationAgeInDays = GAByUs ?? -1;
            }
            else
            {
                EstimateDueDate = EstimateDueDateByClinical;
                GestationAgeInDays = GAByClinical ?? -1;
            }
        }

        /// <summary>
        /// 改变选中的扫查点
        /// </summary>
        void OnSelectedScanInfoChanged()
        {
            // Views are not refreshed per-property while GA changes during a scan node switch. The
            // pause is meant to prevent redraws for intermediate values; they are refreshed once
            // it ends.
            using (_refreshFetalGrowthViewsBreaker.PauseProcessing())
            {
                UpdateGAEDD();
            }
            RefreshFetalGrowthViews();
        }

        /// <summary>
        /// 根据ExamDate等从db中获取的信息和基于US获得GAEDD
        /// </summary>
        private void UpdateGAEDD()
        {
            if (_gaUpdateBreaker.Paused)
            {
                return;
            }

            int? gaByClinical = null;
            DateTime? edd = null;
            int? gaByUs = null;
            DateTime? eddByUs = null;
            if (_puerperantInfo != null)
            {
                int? gaInDays;
                switch (ClinicalGAOrigin)//临床上获得的GAEDD
                {
                    // None uses the GA and EDD stored in the OB info as they are.
                    case GestationalAgeOrigin.None:
                        gaInDays = gaByClinical = _puerperantInfo.GestationalAge;
                        edd = _puerperantInfo.EstimateDueDate;
                        break;
                    case GestationalAgeOrigin.LMP:
                        // LMP and BBT work out the GA from that date up to ExamDate, and the EDD
                        // from ExamDate and that GA.
                        gaInDays = gaByClinical = PatientUtilities.CalculateGAbyLMPorBBT(ExamDate, LMP);
                        edd = PatientUtilities.CalculateEDD(ExamDate, gaInDays);
                        break;
                    case GestationalAgeOrigin.BBT:
                        gaInDays = gaByClinical = PatientUtilities.CalculateGAbyLMPorBBT(ExamDate, BBT);
                        edd = PatientUtilities.CalculateEDD(ExamDate, gaInDays);
                        break;
                    default:
                        break;
                }

                if (SelectedScanNode != null && SelectedScanNode.ScanNode != null)
                {
                    // Fetus data is looked up by the index as an invariant string, for example
                    // fetus 1 as "1".
                    var fetusIndex = SelectedFetusIndex.ToString(CultureInfo.InvariantCulture);
                    var fetus = SelectedScanNode.ScanNode.TryGetItem(fetusIndex);
                    if (fetus != null && fetus.AvgUsOBInfo != null)
                    {
                        gaByUs = (int)fetus.AvgUsOBInfo.GAInDays;
                        var addOneWeekForEDD = ServiceManager.Instance.GetService<IMeasureService>().Settings.AddOneWeekForEDD;
                        // Only the ultrasound EDD applies the measure setting that adds one week.
                        eddByUs = PatientUtilities.CalculateEDD(ExamDate, gaByUs, addOneWeekForEDD);
                    }
                }
            }//ExamDate是在OB界面的时间
            // GAByClinical and EstimateDueDateByClinical are assigned first; their setters push to
            // the displayed values when a clinical origin is active.
            GAByClinical = gaByClinical;
            EstimateDueDateByClinical = edd;
            GAByUs = gaByUs;
            EstimateDueDateByUS = eddByUs;
        }

        /// <summary>
        /// Printing is disabled while the printer name is "NotSelected" (case-insensitive) or while
        /// no scan node with data is selected.
        /// </summary>
        bool OnPrintCommandCanExecuted(object arg)
        {
            if (string.Equals(_printerSelector.PrintConfiguration.PrinterName, "NotSelected", StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            return _selectedScanNode != null && _selectedScanNode.ScanNode != null;
        }

        /// <summary>
        /// The audit entry records the printer name and wraps the modal print run by the message
        /// box service.
        /// </summary>
        void OnPrintCommandExecuted(object obj)
        {
            using (new AuditTrial("Print ob graph action is triggerd, PrinterName is {0}", _printerSelector.PrintConfiguration.PrinterName))
            {
                var messagePopup = ServiceManager.Instance.GetService<Alsaren.Services.MessageService.IMessageBoxService>();
                messagePopup.DoModalAction(Print);
            }
        }

        /// <summary>
        /// Takes a fresh snapshot of the graph and prints it with the selected printer. Exceptions
        /// are only logged; no status text is shown.
        /// </summary>
        void Print()
        {
            #region Print
            try
            {
                var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
                if (clipboardService != null)
                {
                    var snapshot = clipboardService.TakeSnapShot(SnapshotType.OBGraph, false, true);
                    var obGraphImage = snapshot.GetBitmap();

                    var printService = ServiceManager.Instance.GetService<IPrintService>();
                    if (obGraphImage != null && printService != null)
                    {
                        PrintConfiguration params2;
                        // The provider is matched by name. With no match, provider is null and the
                        // selector's configuration is used as in the non-DICOM case.
                        var provider = printService.PrinterProviders.FirstOrDefault(
                            x => x.ProviderName == _printerSelector.PrintConfiguration.ProviderName);
                        if (provider is DicomPrinterProvider)
                        {
                            // For DICOM the provider's default configuration for that printer is
                            // the base, and only name, provider, page size and orientation are
                            // taken from the selector.
                            params2 = provider.GetDefaultConfiguration(_printerSelector.PrintConfiguration.PrinterName);
                            params2.PrinterName = _printerSelector.PrintConfiguration.PrinterName;
                            params2.ProviderName = _printerSelector.PrintConfiguration.ProviderName;
                            params2.PageSize = _printerSelector.PrintConfiguration.PageSize;
                            params2.Orientation = _printerSelector.PrintConfiguration.Orientation;
                        }
                        else
                        {                            
                            params2 = _printerSelector.PrintConfiguration;
                        }
                        if (params2 != null)
                        {
                            // The graph is always printed as one image per page, without
                            // background, in a single copy.
                            params2.Format = PrintFormat.Images1X1;
                            params2.IsDrawBackground = false;
                            params2.NumberOfCopies = 1;

                            _printerSelector.Print(obGraphImage, params2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to print OB ex:{0}", ex);
            }
            #endregion
        }
    }
}
