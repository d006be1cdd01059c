/*
 * View models for a measurement worksheet: a root that mirrors a collection of scan nodes into
 * per-scan view models, rows and cells built from worksheet rows, column toggles and scan
 * summaries. The root keeps its child view models in step with the ScanNodes list, passes IsActive
 * and IsEditing down to them and shares the chosen statistic with its OBInfoVM and the measure
 * service settings. Row and column view models subscribe to model events only while active and
 * resynchronise from the model each time they are activated, so changes made while inactive are
 * picked up. ScanNodeInfoVM identifies a scan by its Name and reports selection changes through an
 * optional callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Results;
using ImageResource = Alsaren.Infrastructure.Enums.IconEnum;
using Alsaren.Modules.MeasureModule.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    public class WorkSheetViewModel : WSNodeVMBase
    {
        /// <summary>
        /// Starts at Average; on activation it is replaced by the service's DefaultStatistic when
        /// settings are available.
        /// </summary>
        private StatisticEnum _statistic = StatisticEnum.Average;
        /// <summary>
        /// Private mutable backing list; outside code only sees it through the read-only
        /// ScanNodeVMs wrapper and changes it indirectly by editing ScanNodes.
        /// </summary>
        private readonly ObservableCollection<WSScanNodeVM> _scanNodes;
        public ReadOnlyObservableCollection<WSScanNodeVM> ScanNodeVMs { get; private set; }      
        public NotificationList<ScanNode> ScanNodes { get; private set; }

        public StatisticEnum Statistic
        {
            get { return _statistic; }
            set
            {
                // Setting the same value again does nothing: no node updates, no settings write
                // and no notification.
                if (_statistic != value)
                {
                    _statistic = value;
                    // Only in edit mode is the choice pushed into the model, both onto every
                    // feature node under every scan, fetus and folder and into the service's
                    // DefaultStatistic; outside edit mode only OBInfoVM and the binding see it.
                    if (IsEditing)
                    {
                        foreach (var scanNode in ScanNodes)
                            foreach (var fetusNode in scanNode)
                                foreach (var folderNode in fetusNode)
                                    foreach (var featureNode in folderNode.FeatureNodes)
                                    {
                                        featureNode.Statistic = _statistic;
                                    }

                        var measureManager = ServiceManager.Instance.GetService<IMeasureService>();
                        if (measureManager != null && measureManager.Settings != null)
                        {
                            measureManager.Settings.DefaultStatistic = _statistic;
                        }
                    }

                    // OBInfoVM is updated whether or not editing is on, so its display follows the
                    // selector either way.
                    OBInfoVM.Statistic = _statistic;
                    RaisePropertyChanged(() => Statistic);
                }
            }
        }

        public int ColumnsMaxCount
        {
            get { return FeatureNode.DefaultMaxColumnsCount; }
        }
        public OBInfoVM OBInfoVM { get; private set; }
        public ToggleCommand FetalCompareCommand{ get; private set; }

        public WorkSheetViewModel()
        {
            OBInfoVM = new OBInfoVM(this);
            // ScanNodes reports each change through OnScanNodesChanged, which keeps _scanNodes and
            // OBInfoVM in step with it.
            ScanNodes = new NotificationList<ScanNode>(OnScanNodesChanged);
            _scanNodes = new ObservableCollection<WSScanNodeVM>();
            ScanNodeVMs = new ReadOnlyObservableCollection<WSScanNodeVM>(_scanNodes);
            FetalCompareCommand = new ToggleCommand("ObFetalCompare", OnFetalCompareCommandExecuted, OnFetalCompareCommandCanExecuted) { IsVisible = false ,Icon= ImageResource.兩份比對};
        }

        /// <summary>
        /// Removals are handled before additions, so a node removed and re-added in the same change
        /// gets a new view model rather than matching the old one. View models are matched to nodes
        /// by reference through WorkSheetNode, and an added node that already has one is not
        /// duplicated.
        /// </summary>
        private void OnScanNodesChanged(object sender, CollectionChangedArgs<ScanNode> e)
        {
            foreach (var removedItem in e.RemovedItems)
            {
                var removed = _scanNodes.FirstOrDefault(x => x.WorkSheetNode == removedItem);
                if (removed != null)
                {
                    // Deactivating before removal makes the child drop any model subscriptions it
                    // holds.
                    removed.IsActive = false;
                    _scanNodes.Remove(removed);
                }
            }

            foreach (var addedItem in e.AddedItems)
            {
                WSScanNodeVM vm = _scanNodes.FirstOrDefault(x => x.WorkSheetNode == addedItem);
                if (vm == null)
                {
                    // A new child takes the root's current IsActive, so nodes added while the
                    // sheet is shown start live.
                    vm = new WSScanNodeVM(addedItem) { IsActive = IsActive };
                    _scanNodes.Add(vm);
                }
            }

            OBInfoVM.UpdateScanNodes(ScanNodes);
            // The node set decides whether fetal comparison is possible, so the command is asked
            // to requery after every change.
            FetalCompareCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Order matters: the statistic is restored from settings first, then children and OBInfoVM
        /// are activated, then fetal comparison is switched on if it is possible and currently off;
        /// base runs last.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                var measureManager = ServiceManager.Instance.GetService<IMeasureService>();
                if (measureManager != null && measureManager.Settings != null)
                {
                    // Goes through the Statistic setter, so it reaches OBInfoVM and raises
                    // PropertyChanged, but touches feature nodes only if editing is already on.
                    Statistic = measureManager.Settings.DefaultStatistic;
                }
            }

            foreach (var scanNode in _scanNodes)
            {
                scanNode.IsActive = IsActive;
            }

            OBInfoVM.IsActive = IsActive;

            if (IsActive && OBInfoVM.CanFetalCompare && !OBInfoVM.FetalCompare)
            {
                OnFetalCompareCommandExecuted(null);
            }
            base.OnIsActiveChanged();
        }

        protected override void OnIsEditingChanged()
        {
            foreach (var scanNodeVM in ScanNodeVMs)
            {
                scanNodeVM.IsEditing = IsEditing;
            }

            OBInfoVM.IsEditing = IsEditing;
            // Leaving edit mode refreshes the scan nodes OBInfoVM uses for fetal comparison, so
            // edits made during the session are reflected.
            if (!IsEditing)
            {
                OBInfoVM.UpdateFetalCompareScanNodes(ScanNodes);
            }
            RaisePropertyChanged(() => IsEmpty);
        }

        protected override bool OnCheckIsSynchronized()
        {
            // With no scan view models, All returns true, so an empty sheet counts as
            // synchronized.
            return ScanNodeVMs.All(x => x.IsSynchronized);
        }

        /// <summary>
        /// Besides answering the query, this hides the command when comparison is impossible and,
        /// if it is still checked then, toggles it off through the execute handler, so a stale
        /// comparison does not stay on.
        /// </summary>
        private bool OnFetalCompareCommandCanExecuted(object arg)
        {
            FetalCompareCommand.IsVisible = OBInfoVM.CanFetalCompare;
            if (!OBInfoVM.CanFetalCompare && FetalCompareCommand.IsChecked)
            {
                OnFetalCompareCommandExecuted(null);
            }
            return OBInfoVM.CanFetalCompare;
        }

        /// <summary>
        /// Flips OBInfoVM.FetalCompare and copies the result to IsChecked; the null argument used
        /// by the internal callers is ignored.
        /// </summary>
        private void OnFetalCompareCommandExecuted(object obj)
        {
            OBInfoVM.FetalCompare = !OBInfoVM.FetalCompare;
            FetalCompareCommand.IsChecked = OBInfoVM.FetalCompare;
        }
    }

    public abstract class WSRowVM : ActivableViewModel
    {
        private readonly WorkSheetRow _workSheetRow;

        public ObservableCollection<WSValueCellVM> Cells { get; private set; }
        public ObservableCollection<WSValueCellVM> WorkingCells { get; private set; }
        public WorkSheetRow WorkSheetRow
        {
            get { return _workSheetRow; }
        }

        public StatisticEnum Statistic
        {
            get { return WorkSheetRow.Statistic; }
        }

        /// <summary>
        /// Builds one cell view model per column of the row's feature node, in column order; a
        /// column with no cell in the row gets a WSValueCellVM built with a null cell, because
        /// TryGetValue leaves the out value null.
        /// </summary>
        protected WSRowVM(WorkSheetRow workSheetRow)
        {
            if (workSheetRow == null)
            {
                throw new ArgumentNullException("workSheetRow");
            }

            _workSheetRow = workSheetRow;
            Cells = new ObservableCollection<WSValueCellVM>();
            // WorkingCells stays empty until OnWorkingColumnsChanged is called.
            WorkingCells = new ObservableCollection<WSValueCellVM>();
            foreach (var workSheetColumn in workSheetRow.FeatureNode.Columns)
            {
                IWorkSheetCell cell;
                _workSheetRow.Cells.TryGetValue(workSheetColumn, out cell);
                Cells.Add(new WSValueCellVM(workSheetColumn, cell));
            }
        }

        protected override void OnIsActiveChanged()
        {
            foreach (var cell in Cells)
            {
                cell.IsActive = IsActive;
            }
            base.OnIsActiveChanged();
        }

        /// <summary>
        /// Rebuilds WorkingCells from Cells, keeping their column order and taking only cells whose
        /// column is marked working.
        /// </summary>
        internal void OnWorkingColumnsChanged()
        {
            WorkingCells.Clear();
            foreach (var cell in Cells.Where(x => x.Column.IsWorking))
            {
                WorkingCells.Add(cell);
            }
        }
    }

    public class WSFeatureRowVM : WSRowVM
    {
        public bool IsRootFeature { get; private set; }

         internal WSFeatureRowVM(FeatureRow workSheetRow)
            : base(workSheetRow)
         {
             // A feature row with no parent is a root feature.
             IsRootFeature = workSheetRow.Parent == null;
             // Feature rows start hidden.
             IsVisible = false;
         }
    }

    public class WSValuesRowVM : WSRowVM
    {
        private readonly ValueRow _valueRow;
        private WSResultCellVM _result;
        public WSResultCellVM Result
        {
            get { return _result; }
            private set
            {
                // Null is ignored, so Result always holds a cell once constructed.
                if (value != null)
                {
                    _result = value;
                    RaisePropertyChanged(() => Result);
                }
            }
        }

        public Unit Unit
        {
            get { return _valueRow.Unit; }
            set
            {
                // Writes straight through to the model row, which may raise UnitChanged while this
                // row is active.
                _valueRow.Unit = value;
            }
        }

        public bool IsPrimaryValueRow { get; private set; }

        public ObservableCollection<Unit> AvailableUnits { get; private set; }

        public WSValuesRowVM(ValueRow valueRow, bool showRootValueOnly = false)
            : base(valueRow)
        {
            if (valueRow == null) throw new ArgumentNullException("valueRow");
            _valueRow = valueRow;
            _result = new WSResultCellVM();
            AvailableUnits = new ObservableCollection<Unit>();
            var indentation = string.Empty;
            IsPrimaryValueRow = _valueRow.IsPrimaryValueRow;
            // Non-primary rows are indented one step deeper; for example a non-primary row at
            // Level 1 gives level 2 and four leading spaces.
            var level = valueRow.Level + (IsPrimaryValueRow ? 0 : 1);
            for (var i = 0; i < level; i++)
            {
                indentation += "  ";
            }

            var model = ServiceManager.Instance.GetService<IMeasureService>();
            // The brief description is used only when the settings ask for it and the row has a
            // non-empty one; otherwise the full description is used.
            var description = model.Settings.ShowBriefAnnotation&&!string.IsNullOrEmpty(valueRow.BriefDescription)? valueRow.BriefDescription:valueRow.Description;

            Description = indentation + description;
            // Percent and None are left out of the units offered to the user.
            foreach (var unit in _valueRow.AvailableUnits.Where(x=>x!=Unit.percent&&x!=Unit.None))
            {
                AvailableUnits.Add(unit);
            }

            // Fills the unit and result once now, so the row shows values even before it is
            // activated and subscribed.
            OnUnitChanged(_valueRow, EventArgs.Empty);

            // With showRootValueOnly only the primary row at level 0 is visible; otherwise level 0
            // rows are always visible and deeper rows only when the protocol is shown in the
            // worksheet.
            if (showRootValueOnly)
            {
                IsVisible = IsPrimaryValueRow && _valueRow.Level == 0;
            }
            else
            {
                IsVisible = MeasureSettingVM.Instance.IsShowProtocolInWorkSheet || _valueRow.Level == 0;
            }
        }

        /// <summary>
        /// Model events are subscribed only while active and removed on deactivation; activation
        /// also resyncs unit and result, since events raised while inactive were missed.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                _valueRow.ResultValueChanged += OnResultValueChanged;
                _valueRow.UnitChanged += OnUnitChanged;
                OnUnitChanged(_valueRow, EventArgs.Empty);
            }
            else
            {
                _valueRow.ResultValueChanged -= OnResultValueChanged;
                _valueRow.UnitChanged -= OnUnitChanged;
            }
            base.OnIsActiveChanged();
        }

        /// <summary>
        /// A unit change reformats the result, because the shown value depends on the unit.
        /// </summary>
        private void OnUnitChanged(object sender, EventArgs e)
        {
            Unit = _valueRow.Unit;
            RaisePropertyChanged(() => Unit);
            OnResultValueChanged(sender, e);
        }

        /// <summary>
        /// Clears the result cell when the row has no result; otherwise fills it depending on
        /// whether the result is a FloatValue.
        /// </summary>
        private void OnResultValueChanged(object sender, EventArgs e)
        {
            if (_valueRow.Result == null)
            {
                Result.Description = string.Empty;
                Result.AddtionalDescription = string.Empty;
                Result.GAInDays = PatientUtilities.InvalidGA;
                Result.EDD = null;
            }
            else
            {
                var floatValue = _valueRow.Result as FloatValue;
                if (floatValue!=null)
                {
                    string percentile;
                    // Formats in the current unit and takes the first formatted string; the
                    // percentile comes back through the out parameter.
                    Result.Description = FloatValue.FormateValue(floatValue, Unit, out percentile)[0];

                    // The percentile is shown in brackets, such as "[50]" for "50", only when it
                    // is non-empty and the percentile setting is on.
                    if (string.IsNullOrEmpty(percentile) || !MeasureSettingVM.Instance.ShowPercentile)
                    {
                        Result.AddtionalDescription = string.Empty;
                    }
                    else
                    {
                        Result.AddtionalDescription = "[" + percentile + "]";
                    }

                    // Gestational age and due date come from the growth index when there is one;
                    // otherwise GA is set to the invalid marker and EDD to null.
                    if (floatValue.FetalGrowthIndex!=null)
                    {
                        Result.GAInDays = floatValue.FetalGrowthIndex.GrowthAge.Days;
                        Result.EDD = floatValue.FetalGrowthIndex.EstimateDueDate;
                    }
                    else
                    {
                        Result.GAInDays = PatientUtilities.InvalidGA;
                        Result.EDD = null;
                    }
                }
                else
                {
                    // Other result types use the second entry of their formatted values and carry
                    // no percentile, GA or EDD.
                    Result.Description = _valueRow.Result.FormatedValues[1];
                    Result.AddtionalDescription = string.Empty;

                    Result.GAInDays = PatientUtilities.InvalidGA;
                    Result.EDD = null;
                }
            }
        }
    }

    public class WSColumnVM : ActivableViewModel
    {
        private readonly WorkSheetColumn _column;
        /// <summary>
        /// Its checked state mirrors the column's IsWorking; the execute handler flips the model,
        /// and IsChecked follows through the model's IsWorkingChanged event.
        /// </summary>
        public ToggleCommand WorkingCommand { get; private set; }

        public bool IsWorkging
        {
            get { return _column.IsWorking; }
        }

        public WSColumnVM(WorkSheetColumn column)
        {
            _column = column;
            WorkingCommand = new ToggleCommand("IsWorking", OnWorkingCommandExecuted, null,"IsWorking")
                                 {
                                     IsChecked = _column.IsWorking
                                 };
        }

        private void OnWorkingCommandExecuted(object obj)
        {
            _column.IsWorking = !_column.IsWorking;
        }

        /// <summary>
        /// Listens to the column only while active and copies its state on activation, since
        /// changes made while inactive would otherwise be missed.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                _column.IsWorkingChanged += OnIsWorkingChanged;
                OnIsWorkingChanged(_column, EventArgs.Empty);
            }
            else
            {
                _column.IsWorkingChanged -= OnIsWorkingChanged;
            }
            base.OnIsActiveChanged();
        }

        private void OnIsWorkingChanged(object sender, EventArgs e)
        {
            WorkingCommand.IsChecked = _column.IsWorking;
        }
    }

    public class ScanNodeInfoVM : ViewModel, INamedObject<string>
    {
        private string _applicationCategory;
        private string _application;
        private DateTime _examDate;
        /// <summary>
        /// Optional; called with this instance after every actual change of IsSelected.
        /// </summary>
        private readonly Action<ScanNodeInfoVM> _isSelectedChangedCallBack;
        private bool _isSelected;

        public string ApplicationCategory
        {
            get { return _applicationCategory; }
            private set
            {
                if (_applicationCategory != value)
                {
                    _applicationCategory = value;
                    RaisePropertyChanged(() => ApplicationCategory);
                }
            }
        }

        public string Application
        {
            get { return _application; }
            private set
            {
                if (_application != value)
                {
                    _application = value;
                    RaisePropertyChanged(() => Application);
                }
            }
        }

        public DateTime ExamDate
        {
            get { return _examDate; }
            private set
            {
                if (_examDate != value)
                {
                    _examDate = value;
                    RaisePropertyChanged(() => ExamDate);
                }
            }
        }

        public string Name { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                    // The callback runs after PropertyChanged and only when the value actually
                    // changed, so setting the same value never triggers it.
                    if (_isSelectedChangedCallBack != null)
                    {
                        _isSelectedChangedCallBack(this);
                    }
                }
            }
        }

        public ScanNode ScanNode { get; private set; }

        public ScanNodeInfoVM(ScanNode scanNode, Action<ScanNodeInfoVM> isSelectedChangedCallBack = null)
        {
            _isSelectedChangedCallBack = isSelectedChangedCallBack;
            if (scanNode == null)
            {
                throw new ArgumentNullException("scanNode");

            }
            ScanNode = scanNode;
            // Name is taken through a cast to ResultsNode, so the scan node must also be a
            // ResultsNode or the cast throws.
            Name = ((ResultsNode)scanNode).Name;
            ApplicationCategory = scanNode.CategoryName;
            Application = scanNode.ApplicationName;
            ExamDate = scanNode.ExamDate;

            // The display text is the translated category and the translated application,
            // separated by a space.
            Description = string.Format("{0} {1}", TranslateHelper.Translate(ApplicationCategory),TranslateHelper.Translate(Application));
            
        }

        /// <summary>
        /// Equality compares only Name, so two instances wrapping different ScanNode objects with
        /// the same name are equal; GetHashCode uses Name as well, so hashing matches.
        /// </summary>
        public bool Equals(ScanNodeInfoVM other)
        {
            if (ReferenceEquals(null, other)) return false;

            if (ReferenceEquals(this, other)) return true;
            return Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type check, so an instance of a subclass never equals a ScanNodeInfoVM
            // here.
            if (obj.GetType() != typeof(ScanNodeInfoVM)) return false;
            return Equals((ScanNodeInfoVM)obj);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public static bool operator ==(ScanNodeInfoVM left, ScanNodeInfoVM right)
        {
            // The static object.Equals handles null on either side before calling the overridden
            // Equals, so comparing two nulls gives true.
            return Equals(left, right);
        }

        public static bool operator !=(ScanNodeInfoVM left, ScanNodeInfoVM right)
        {
            return !Equals(left, right);
        }
    }
}
