/*
 * Shows one bar per chosen growth table for a single fetus. Each bar holds the gestational-age
 * mean, minimum and maximum that its table gives for the fetus's averaged measured value. While
 * the configuration window is open, MeasuredValues also holds a shared placeholder line at the
 * end. StartConfigLine marks the line being edited and narrows the measure list to measures no
 * line uses yet; UpdateGraph then swaps that line for one built from SelectedTable. With sync on,
 * each change is replayed by index on the other BarGraph views through SyncToPrimary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.OBGraphs
{
    public class BarGraph : FetalGrowthView
    {
        /// <summary>
        /// Fetus shown; its invariant-culture text is the key looked up in the scan node, so index
        /// 0 reads item "0".
        /// </summary>
        private int _fetusIndex;
        /// <summary>
        /// When true, edits and deletions are replayed on every other view in FetalGrowthViews,
        /// which must then all be BarGraph for the casts to succeed.
        /// </summary>
        private readonly bool _syncToOthers;
        /// <summary>
        /// Placeholder row built with no table, present only while the configuration window is
        /// open; filling it adds a new bar.
        /// </summary>
        private readonly BarGraphLine _emptyLine;
        private BarGraphLine _editingLine;

        private readonly List<OBTableDescription> _supportedItems;

        public ObservableCollection<BarGraphLine> MeasuredValues { get; private set; }

        public ButtonCommand DeleteCurrentLine { get; private set; }

        public BarGraph(ObGraphViewModel graphViewModel, int fetusIndex, bool syncToOthers = false)
            : base(graphViewModel)
        {
            _fetusIndex = fetusIndex;
            _syncToOthers = syncToOthers;
            DeleteCurrentLine = new ButtonCommand("Delete", OnDeleteCurrentLineExecute);
            _emptyLine = new BarGraphLine(this);
            MeasuredValues = new ObservableCollection<BarGraphLine>();
            GestationalAgeInWeek = GraphViewModel.GestationAgeInDays / 7.0;
            _supportedItems = new List<OBTableDescription>();
        }

        protected override void PreConfigWindowOpen()
        {
            var items = GetSupportedMeasureItems();
            _supportedItems.Clear();
            _supportedItems.AddRange(items);
        }

        protected override void RaiseIsConfigWindowOpenChanged()
        {
            // The placeholder is added or removed before the base raises the change, so listeners
            // see the final rows.
            if (IsConfigWindowOpen)
                MeasuredValues.Add(_emptyLine);
            else
                MeasuredValues.Remove(_emptyLine);
            base.RaiseIsConfigWindowOpenChanged();
        }

        /// <summary>
        /// Rebuilds each real line from its own table for the new fetus, keeping order; the
        /// placeholder object is reused so reference checks against _emptyLine still hold.
        /// </summary>
        public override void UpdateFetusIndex(int fetusIndex)
        {
            _fetusIndex = fetusIndex;
            var list = MeasuredValues.ToList();
            MeasuredValues.Clear();
            foreach (var line in list)
            {
                if (line == _emptyLine)
                    MeasuredValues.Add(line);
                else
                {
                    var newLine = CreateBarGraphLine(line.Table);
                    MeasuredValues.Add(newLine);
                }
            }
        }

        public override void OnValueFilterChanged()
        {
            UpdateFetusIndex(_fetusIndex);
        }

        public override void OnGestationalAgeChanged()
        {
            GestationalAgeInWeek = GraphViewModel.GestationAgeInDays / 7.0;
            RaisePropertyChanged(() => GestationalAgeInWeek);
        }

        public double GestationalAgeInWeek { get; private set; }

        protected override void UpdateGraph()
        {
            // Needs a line chosen by StartConfigLine and a non-null SelectedTable, whose
            // description CreateBarGraphLine reads.
            if (_editingLine != null)
            {
                var primaryOriginal = _editingLine.Table;
                var index = MeasuredValues.IndexOf(_editingLine);
                MeasuredValues[index] = CreateBarGraphLine(SelectedTable);
                // If the edited row was the last one, the placeholder, it is appended again after
                // the new bar so further bars can still be added.
                if (index == MeasuredValues.Count - 1)
                    MeasuredValues.Add(_emptyLine);
                if (_syncToOthers && GraphViewModel.FetalGrowthViews.Count > 1)
                {
                    // The old table goes along with the index, so other views only change a line
                    // showing that same table at that position.
                    foreach (var view in GraphViewModel.FetalGrowthViews.Cast<BarGraph>().Where(x => x != this))
                        view.SyncToPrimary(primaryOriginal, SelectedTable, index);
                }
            }
        }

        /// <summary>
        /// A line at primaryIndex showing primaryOriginal is replaced, or removed when
        /// primaryCurrent is null. If the primary filled a tableless line at an index equal to this
        /// view's count, a line is appended: bars at 0 and 1 plus a filled placeholder at 2 give a
        /// closed view with two bars a third.
        /// </summary>
        internal void SyncToPrimary(OBTable primaryOriginal, OBTable primaryCurrent, int primaryIndex)
        {
            if (MeasuredValues.Count > primaryIndex && MeasuredValues[primaryIndex].Table == primaryOriginal)
            {
                if (primaryCurrent != null)
                    MeasuredValues[primaryIndex] = CreateBarGraphLine(primaryCurrent);
                else
                    MeasuredValues.RemoveAt(primaryIndex);
            }
            else if (primaryOriginal == null && primaryIndex == MeasuredValues.Count)
                MeasuredValues.Add(CreateBarGraphLine(primaryCurrent));
        }

        internal void StartConfigLine(BarGraphLine line)
        {
            _editingLine = line;
            DeleteCurrentLine.IsVisible = _editingLine != null && _editingLine != _emptyLine;
            var supported = new List<OBTableDescription>();
            foreach (var item in _supportedItems)
            {
                // A measure stays offered only if no line, including the edited one, uses its
                // description; tableless lines exclude nothing.
                if (MeasuredValues.All(x => x.Table == null || x.Table.Description != item))
                    supported.Add(item);
            }
            SupportedMeasureNomenclature.UpdateItems(supported);
        }

        public override void OnTableSelectionChanged()
        {
            PreConfigWindowOpen();
        }

        /// <summary>
        /// Label is "Nomenclature(Author)". Mean, min and max each stay -1 when there is no scan
        /// node, fetus, averaged value or matching range entry.
        /// </summary>
        BarGraphLine CreateBarGraphLine(OBTable table)
        {
            var name = string.Format("{0}({1})", table.Description.MeasureNomenclature, table.Description.Author);
            ScanNode node = null;
            if (GraphViewModel.SelectedScanNode != null)
                node = GraphViewModel.SelectedScanNode.ScanNode;
            FloatValue tableValue = null;
            if (node != null)
            {
                var fetus = node.TryGetItem(_fetusIndex.ToString(CultureInfo.InvariantCulture));
                if (fetus != null && fetus.AvgUsOBInfo != null)
                {
                    fetus.AvgUsOBInfo.TryGetAvgUsValue(table.Description.MeasureNomenclature, out tableValue);
                }
            }
            double tableMin = -1, tableMax = -1, tableAvg = -1;
            if (tableValue != null)
            {
                var ageRange = table.GetGestationalAgeRange(tableValue);
                var temp = ageRange.FirstOrDefault(x => x.Name == FetalGrowthViewSource.ValueSpec.Mean.ToString());
                if (temp != null)
                    tableAvg = temp.Value;
                temp = ageRange.FirstOrDefault(x => x.Name == FetalGrowthViewSource.ValueSpec.Min.ToString());
                if (temp != null)
                    tableMin = temp.Value;
                temp = ageRange.FirstOrDefault(x => x.Name == FetalGrowthViewSource.ValueSpec.Max.ToString());
                if (temp != null)
                    tableMax = temp.Value;
            }
            return new BarGraphLine(name, tableMin, tableMax, tableAvg, table, this);
        }

        /// <summary>
        /// Does nothing for the placeholder or a line no longer listed. Clears SelectedTable only
        /// if it was this bar's table.
        /// </summary>
        void OnDeleteCurrentLineExecute(object args)
        {
            if (_editingLine != null && _editingLine != _emptyLine)
            {
                int selectedColumn = MeasuredValues.IndexOf(_editingLine);
                if (selectedColumn == -1)
                    return;
                MeasuredValues.RemoveAt(selectedColumn);
                if (_syncToOthers && GraphViewModel.FetalGrowthViews.Count > 1)
                {
                    foreach (var view in GraphViewModel.FetalGrowthViews.Cast<BarGraph>().Where(x => x != this))
                        view.SyncToPrimary(_editingLine.Table, null, selectedColumn);
                }
                if (_editingLine.Table == SelectedTable)
                    SelectedTable = null;
                _editingLine = null;
            }
        }
    }
}
