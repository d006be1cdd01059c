/*
 * Draws a growth chart for one selected table: its mean, minimum and maximum curves over
 * gestational weeks, the current averaged measurement of each listed fetus as points, and
 * historical values the user enters. UpdateGraph loads the curves, sets the Y scale and unit, then
 * calls UpdateCurrentValues, which age, filter and fetus changes also call. Each entry in
 * HistoricalData is turned into a labelled point pair by GenerateHistoricalMeasuredValue and
 * rebuilt whenever it raises PropertyChanged. With several views, the measure list hides measures
 * chosen elsewhere, and closing one window opens the next unconfigured view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Globalization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.OBGraphs
{
    public class CurveGraph : FetalGrowthView
    {
        /// <summary>
        /// Total fetus count, shown as the denominator in a label such as "Fetus: B/3".
        /// </summary>
        private readonly int _totalFetus;
        private readonly bool _syncToOthers;
        /// <summary>
        /// When true and there are several views, measures already chosen by other configured views
        /// are left out of this view's list.
        /// </summary>
        private readonly bool _filterSelection;

        private string _name;
        private string _xUnit;
        private Unit _yUnit;
        /// <summary>
        /// Fetuses whose points are plotted; UpdateFetusIndex narrows it to one.
        /// </summary>
        private List<int> _fetusIndexList;
        private bool _isDataInputUiVisible;
        /// <summary>
        /// Filled only by UpdateCurrentValues; outside code sees it through the read-only
        /// CurrentMeasuredValues wrapper.
        /// </summary>
        private readonly ObservableCollection<CurvePointData> _currentMeasuredValues;

        public bool IsDataInputUiVisible
        {
            get { return _isDataInputUiVisible; }
            set
            {
                _isDataInputUiVisible = value;
                RaisePropertyChanged(() => IsDataInputUiVisible);
            }
        }

        public ObservableCollection<HistoricalMeasuredValue> HistoricalData { get; private set; }

        public string MeasureNomenclatureWithUnit { get; private set; }

        public Point[] TableMeanData { get; private set; }

        public Point[] TableMinData { get; private set; }

        public Point[] TableMaxData { get; private set; }

        public double MaxY { get; private set; }

        public ReadOnlyObservableCollection<CurvePointData> CurrentMeasuredValues { get; private set; }

        /// <summary>
        /// Projection of HistoricalData, where GenerateHistoricalMeasuredValue turns each record
        /// into an (X, Y) pair of labelled values.
        /// </summary>
        public ObservableViewModelCollection<Tuple<FloatValue, FloatValue>, HistoricalMeasuredValue>
            HistoricalMeasuredValues { get; private set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string XUnit
        {
            get { return _xUnit; }
            set
            {
                if (_xUnit != value)
                {
                    _xUnit = value;
                    RaisePropertyChanged(() => XUnit);
                }
            }
        }

        public Unit YUnit
        {
            get { return _yUnit; }
            set
            {
                // Description and unit are updated together, so YUnitDescription always matches
                // YUnit after a change.
                if (YUnit != value)
                {
                    _yUnit = value;
                    YUnitDescription = _yUnit.GetDescription();
                    RaisePropertyChanged(() => YUnitDescription);
                    RaisePropertyChanged(() => YUnit);
                }
            }
        }

        public string YUnitDescription { get; private set; }

        public ButtonCommand ShowHistoricalDataInputView { get; private set; }

        public CurveGraph(ObGraphViewModel graphViewModel, IEnumerable<int> fetuses, int totalFetus,
            bool syncToOthers = false, bool filterSelection = true)
            : base(graphViewModel)
        {
            _fetusIndexList = fetuses.ToList();
            _totalFetus = totalFetus;
            _syncToOthers = syncToOthers;
            _filterSelection = filterSelection;
            ShowHistoricalDataInputView = new ButtonCommand("ShowInputUI", OnShowHistoricalDataInputViewExecute);
            _xUnit = Infrastructure.Enums.Unit.week.GetDescription();
            HistoricalData = new ObservableCollection<HistoricalMeasuredValue>();
            // Empty curves and a MaxY of 1 give bindings valid data before any table is chosen.
            TableMeanData = new Point[0];
            TableMinData = new Point[0];
            TableMaxData = new Point[0];
            MaxY = 1;
            _currentMeasuredValues = new ObservableCollection<CurvePointData>();
            CurrentMeasuredValues = _currentMeasuredValues.AsReadOnly();
            HistoricalMeasuredValues = new ObservableViewModelCollection<Tuple<FloatValue, FloatValue>, HistoricalMeasuredValue>(
                HistoricalData.AsReadOnly(), GenerateHistoricalMeasuredValue);
        }

        /// <summary>
        /// Only in the dual and quad layouts: opens the first later view that has no Name yet,
        /// meaning no table was ever drawn, and whose window is closed, so views are configured in
        /// turn.
        /// </summary>
        protected override void AfterManuallyCloseConfigWindow()
        {
            if (GraphViewModel.SelectedGraphType == "DualCurve"
                || GraphViewModel.SelectedGraphType == "QuadCurve")
            {
                var index = GraphViewModel.FetalGrowthViews.IndexOf(this);
                for (int i = index + 1; i < GraphViewModel.FetalGrowthViews.Count; i++)
                {
                    var temp = (CurveGraph)GraphViewModel.FetalGrowthViews[i];
                    if (temp.Name == null && !temp.IsConfigWindowOpen)
                    {
                        temp.IsConfigWindowOpen = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Skipped while no table is selected in FetalGrowthTables.
        /// </summary>
        protected override void PreConfigWindowOpen()
        {
            if (GraphViewModel.FetalGrowthTables.SelectedValue != null)
            {
                var selected = SupportedMeasureNomenclature.SelectedValue;
                var supported = GetSupportedMeasureItems().ToList();
                // A measure is hidden only if another named view has it selected; this view's own
                // choice stays in the list.
                if (_filterSelection && GraphViewModel.FetalGrowthViews.Count > 1)
                {
                    foreach (var view in GraphViewModel.FetalGrowthViews.Cast<CurveGraph>().Where(view => view.Name != null))
                    {
                        var item = view.SupportedMeasureNomenclature.SelectedValue;
                        if (view != this && item != null)
                            supported.Remove(item);
                    }
                }
                SupportedMeasureNomenclature.UpdateItems(supported.ToArray());
                // Restores the previous choice by position; it becomes -1 when that choice is no
                // longer offered.
                SupportedMeasureNomenclature.SelectedIndex = supported.IndexOf(selected);
            }
        }

        public override void OnTableSelectionChanged()
        {
            // The list is rebuilt only while the window is open, since PreConfigWindowOpen
            // refreshes it before each opening.
            if (IsConfigWindowOpen)
                PreConfigWindowOpen();
        }

        public override void UpdateFetusIndex(int selectedFetus)
        {
            // Historical entries are dropped when switching to a single fetus.
            HistoricalData.Clear();
            _fetusIndexList = new List<int> { selectedFetus };
            UpdateCurrentValues();
        }

        public override void OnGestationalAgeChanged()
        {
            UpdateCurrentValues();
        }

        public override void OnValueFilterChanged()
        {
            UpdateCurrentValues();
        }

        protected override void UpdateGraph()
        {
            // User-defined tables get an asterisk after the author, e.g. "BPD(Author*)".
            var author = SelectedTable.Description.Priority == TablePriorityEnum.UserDefined ? SelectedTable.Description.Author + "*" : SelectedTable.Description.Author;
            Name = string.Format("{0}({1})", SelectedTable.Description.MeasureNomenclature, author);
            // Historical entries are cleared because they are clamped against the previous table's
            // range.
            HistoricalData.Clear();
            var source = SelectedTable.GetFetalGrowthViewSource();
            var points = source.GetLinePoints(FetalGrowthViewSource.ValueSpec.Mean);
            TableMeanData = points.ToArray();
            points = source.GetLinePoints(FetalGrowthViewSource.ValueSpec.Min);
            TableMinData = points.ToArray();
            points = source.GetLinePoints(FetalGrowthViewSource.ValueSpec.Max);
            TableMaxData = points.ToArray();
            RaisePropertyChanged(() => TableMeanData);
            RaisePropertyChanged(() => TableMinData);
            RaisePropertyChanged(() => TableMaxData);
            const double defaultMax = 1;
            double topMost = defaultMax;
            // Each curve's highest Y counts, with 1 for an empty curve; a highest value of 80
            // gives MaxY 84 after the 5% headroom.
            if(TableMaxData.Length > 0)
                topMost = TableMaxData.Max(pt => pt.Y);
            double middlePoint = defaultMax;
            if(TableMeanData.Length >0)
                middlePoint = TableMeanData.Max(pt => pt.Y);
            double lowest = defaultMax;
            if(TableMinData.Length >0)
                lowest = TableMinData.Max(pt => pt.Y);
            MaxY = Math.Max(Math.Max(topMost, middlePoint), lowest) * 1.05;
            RaisePropertyChanged(() => MaxY);
            // Set before UpdateCurrentValues because point labels use YUnit's description.
            YUnit = SelectedTable.GetMeasuredValueUnit();
            MeasureNomenclatureWithUnit = string.Format("{0}({1})", SelectedTable.Description.MeasureNomenclature, YUnit.GetDescription());
            RaisePropertyChanged(() => MeasureNomenclatureWithUnit);
            UpdateCurrentValues();
            if (_syncToOthers && GraphViewModel.FetalGrowthViews.Count > 1)
            {
                // Reruns UpdateGraph on each other view, which reads that view's own
                // SelectedTable, so each must have one.
                foreach (var fetalGrowthView in GraphViewModel.FetalGrowthViews.Cast<CurveGraph>().Where(view => view != this))
                    fetalGrowthView.UpdateGraph();
            }
        }

        void OnShowHistoricalDataInputViewExecute(object args)
        {
            // A true argument makes this the graph edited by the view model and shows the input
            // UI; false clears both.
            var showComparisonView = Convert.ToBoolean(args);
            GraphViewModel.EditingCurveGraph = showComparisonView ? this : null;
            IsDataInputUiVisible = showComparisonView;
        }

        void UpdateCurrentValues()
        {
            var result = new List<CurvePointData>();
            // With no gestational age, table or scan node, the list ends up empty and old points
            // are cleared.
            if (GraphViewModel.GestationAgeInDays > 0 && SelectedTable != null)
            {
                if (GraphViewModel.SelectedScanNode != null && GraphViewModel.SelectedScanNode.ScanNode != null)
                {
                    var node = GraphViewModel.SelectedScanNode.ScanNode;
                    var measureNomenclature = SelectedTable.Description.MeasureNomenclature;
                    // When no gestational-age origin is set, each fetus is placed at its own
                    // ultrasound age instead of the shared one.
                    var hideGeneticAge = GraphViewModel.GestationAgeOrigin == GestationalAgeOrigin.None;

                    foreach (var fetusIndex in _fetusIndexList)
                    {
                        var fetus = node.TryGetItem(fetusIndex.ToString(CultureInfo.InvariantCulture));
                        if (fetus != null && fetus.AvgUsOBInfo != null)
                        {
                            FloatValue measuredValue = null;
                            if (fetus.AvgUsOBInfo.TryGetAvgUsValue(measureNomenclature, out measuredValue))
                            {
                                if (measuredValue != null)
                                {
                                    var value = default(float);
                                    // Values are converted to the table's unit; a failed
                                    // conversion or NaN result skips that fetus.
                                    if (UnitExtension.TryConvertUnit(measuredValue.Value, measuredValue.Unit,
                                                                     SelectedTable.GetMeasuredValueUnit(), out value)
                                        && !float.IsNaN(value))
                                    {
                                        var alternationIndex = fetusIndex;
                                        var alternationIndexPlusOne = fetusIndex + 1;
                                        var gaInDays = GraphViewModel.GestationAgeInDays;

                                        if (hideGeneticAge)
                                            gaInDays = (int) fetus.AvgUsOBInfo.GAInDays;

                                        // Days become weeks on the X axis, e.g. 154 days gives 22.
                                        var x = gaInDays / 7.0f;
                                        var y = value;
                                        var fetusDescriptionString = FetusNode.ParseFetusDescription(alternationIndex, false);
                                        var measuredResultDescriptionString = string.Format(CultureInfo.CurrentCulture, "{0} {1}", Math.Round(value, 2), YUnit.GetDescription());
                                        var temp = string.Format(" {0} : {1}", fetusDescriptionString, measuredResultDescriptionString);

                                        // Each fetus may sit at a different age here, so its own
                                        // age is added to the label when several fetuses are
                                        // shown.
                                        if (hideGeneticAge && _fetusIndexList.Count > 1)
                                        {
                                            var gaInDaysString = ObGraphViewModel.ConvertGAInDaysToString(gaInDays, MeasureSettingVM.Instance.GAUnit);
                                            temp = string.Format("{0}({1})", temp, gaInDaysString);
                                        }

                                        // AlternationIndex is one more than the fetus index, so
                                        // fetus 0 gets 1.
                                        result.Add(new CurvePointData(x, y, alternationIndexPlusOne, temp));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Cleared and refilled in place so bindings to the read-only wrapper keep the same
            // collection.
            _currentMeasuredValues.Clear();
            _currentMeasuredValues.AddRange(result);
            RaisePropertyChanged(() => CurrentMeasuredValues);
        }

        Tuple<FloatValue, FloatValue> GenerateHistoricalMeasuredValue(HistoricalMeasuredValue data)
        {
            // The value is clamped into the table's range before plotting, which changes the
            // record itself.
            if (data.MeasuredValue < SelectedTable.TableMinValue)
                data.MeasuredValue = SelectedTable.TableMinValue;
            else if (data.MeasuredValue > SelectedTable.TableMaxValue)
                data.MeasuredValue = SelectedTable.TableMaxValue;
            // Detach before attaching, so a record that is regenerated keeps a single handler.
            data.PropertyChanged -= OnHistoricalMeasureDataPropertyChanged;
            data.PropertyChanged += OnHistoricalMeasureDataPropertyChanged;
            // Age is counted from LMP, or from BBT when LMP is missing.
            var lastMeasureDate = GraphViewModel.LMP ?? GraphViewModel.BBT;

            int gestationalAgeInDays = -1;
            // Stays -1 when either date is missing; e.g. an exam 140 days after the reference date
            // gives 140, plotted at week 20.
            if (data.ExamDate != null && lastMeasureDate != null)
                gestationalAgeInDays = (int)(data.ExamDate.Value - lastMeasureDate.Value).Days;

            // Index -1 means no fetus label; with several fetuses the measurement and GA text are
            // left empty.
            var markPoint = CreateMarkPoint(-1, gestationalAgeInDays, (float)data.MeasuredValue, true, _fetusIndexList.Count > 1);
            // Replaces the graph's exam date that CreateMarkPoint used with the record's own date.
            if (data.ExamDate != null)
                markPoint.Item1.Description = data.ExamDate.Value.ToShortDateString();
            return markPoint;
        }

        void OnHistoricalMeasureDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var temp = (HistoricalMeasuredValue)sender;
            // Relies on HistoricalMeasuredValues keeping the same order as HistoricalData, so the
            // changed record's pair is replaced at its own index.
            HistoricalMeasuredValues[HistoricalData.IndexOf(temp)] = GenerateHistoricalMeasuredValue(temp);
        }

        /// <summary>
        /// Builds an (X, Y) pair: X holds the age in weeks under a "GA:" name with a date or fetus
        /// description, Y the value under a "name: value unit" name.
        /// </summary>
        Tuple<FloatValue, FloatValue> CreateMarkPoint(int fetusIndex, int gestationalAgeInDays, float measuredValue, bool showExamDate, bool showFetusIndicatorOnly)
        {
            string measuredResultDescriptionString = showFetusIndicatorOnly ? string.Empty :
                string.Format(CultureInfo.CurrentCulture, "{0}: {1}{2}", SelectedTable.Description.MeasureNomenclature, Math.Round(measuredValue, 2), YUnit.GetDescription());
            var gaInDaysString = ObGraphViewModel.ConvertGAInDaysToString(gestationalAgeInDays, MeasureSettingVM.Instance.GAUnit);
            string gaString = showFetusIndicatorOnly ? string.Empty : string.Format(CultureInfo.CurrentCulture, "GA: {0}", gaInDaysString);
            // 65 is 'A', so fetus 0 is "A" and fetus 1 "B"; the long form is "Fetus: B/3" with
            // three fetuses.
            string fetusDescriptionString = fetusIndex == -1 ? string.Empty : showFetusIndicatorOnly ?
                ((char)(65 + fetusIndex)).ToString(CultureInfo.CurrentCulture) :
                string.Format(CultureInfo.CurrentCulture, "Fetus: {0}/{1}", (char)(65 + fetusIndex), _totalFetus);
            string dateDescriptionString;
            // With showExamDate, the fetus label, if any, goes on a line above the graph's exam
            // date; otherwise the fetus label alone is used.
            if (showExamDate)
            {
                if (fetusDescriptionString != string.Empty)
                    dateDescriptionString = string.Format("{0}{1}{2}", fetusDescriptionString, Environment.NewLine,
                                                          GraphViewModel.ExamDate.ToShortDateString());
                else
                    dateDescriptionString = GraphViewModel.ExamDate.ToShortDateString();
            }
            else
                dateDescriptionString = fetusDescriptionString;
            var point1 = new FloatValue(gaString) { Value = gestationalAgeInDays / 7.0f, Description = dateDescriptionString };
            var point2 = new FloatValue(measuredResultDescriptionString) { Value = measuredValue };
            return new Tuple<FloatValue, FloatValue>(point1, point2);
        }
    }

    /// <summary>
    /// One plotted point: X in weeks, Y in the table's unit, a one-based fetus number and its label
    /// text.
    /// </summary>
    public struct CurvePointData
    {
        public float X { get; private set; }

        public float Y { get; private set; }

        public int AlternationIndex { get; private set; }

        public string Description { get; private set; }

        public CurvePointData(float x, float y, int alternationIndex, string description)
            : this()
        {
            X = x;
            Y = y;
            AlternationIndex = alternationIndex; 
            Description = description;
        }
    }
}
