/*
 * Builds a tree of view models that sets measurement results from several fetuses side by side. A
 * scan node holds folder nodes, a folder node holds feature nodes, a feature node holds rows, and
 * each row holds one cell per entry of the fetus index list passed in at construction. Each level
 * finds an existing child by name before creating one, so data from a second fetus fills its own
 * cell in rows already made for the first fetus instead of adding duplicate rows. The same fetus
 * index list is handed down to every level, and a cell update for an index not in that list is
 * logged rather than applied.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    /// <summary>
    /// Root of one compared scan, and it can be built either from a scan's fetus and folder tree or
    /// from averaged obstetric info.
    /// </summary>
    public class FetalCompareScanNodeVM : OBNodeVmBase<FetalCompareFolderNodeVM>
    {
        public IReadableList<int> FetusIndex { get; private set; }

        internal FetalCompareScanNodeVM(ScanNode scanNode, IReadableList<int> fetalIndex)
        {
            FetusIndex = fetalIndex;
            if (scanNode == null)
            {
                throw new ArgumentNullException("scanNode");
            }

            // The format leaves a trailing space, and folder descriptions built below start with
            // this text followed by another space.
            Description = string.Format("{0} {1} ", TranslateHelper.Translate(scanNode.CategoryName),
                TranslateHelper.Translate(scanNode.ApplicationName));

            foreach (FetusNode fetusNode in scanNode)
            {
                foreach (FolderNode folderNode in fetusNode)
                {
                    // Folder view models are shared across fetuses by ordinal name match, so the
                    // description comes from whichever fetus first had that folder.
                    FetalCompareFolderNodeVM fetalCompareFolderNodeVM =
                        ChildNodes.FirstOrDefault(x => string.Equals(x.Name, folderNode.Name));
                    if (fetalCompareFolderNodeVM == null)
                    {
                        fetalCompareFolderNodeVM = new FetalCompareFolderNodeVM(folderNode.Name,
                            string.Format("{0} {1} {2}", Description, TranslateHelper.Translate(folderNode.ModeName),
                                TranslateHelper.Translate(folderNode.FolderName)),
                            FetusIndex);
                        ChildNodes.Add(fetalCompareFolderNodeVM);
                    }
                    // For example, if fetuses 0 and 1 both contain folder "X", one child "X" is
                    // created and receives features from both, each tagged with its own fetus
                    // index.
                    fetalCompareFolderNodeVM.AddFolder(fetusNode.FetusIndex, folderNode.FeatureNodes);
                }
            }
        }

        /// <summary>
        /// Puts the averaged info first in a folder named "OBInfo", then groups every scan's
        /// averaged item into folders keyed by category and application.
        /// </summary>
        internal FetalCompareScanNodeVM(string description, OBInfoVM obInfoVm, IReadableList<int> fetalIndex)
        {
            FetusIndex = fetalIndex;
            Description = description;

            FetalCompareFolderNodeVM fetalCompareFolderNodeVM = new FetalCompareFolderNodeVM("OBInfo",
                description,
                FetusIndex);
            ChildNodes.Add(fetalCompareFolderNodeVM);
            fetalCompareFolderNodeVM.AddFetalAvgUsOBInfo(obInfoVm);
            
            foreach (OBFeaturesFetalNodeVM fetalNodeVM in obInfoVm.OBFeaturesFetalNodes)
            {
                foreach (OBFeaturesScanNodeVM scanNodeVM in fetalNodeVM.ChildNodes)
                {
                    IFetusOBInfoNode innerItem = scanNodeVM.FetalAvgUsObInfo;
                    // For example, category "A" and application "B" give the folder name "A_B",
                    // and every fetus with that pair shares that folder.
                    string folderName = string.Format("{0}_{1}", innerItem.CategoryName, innerItem.ApplicationName);
                    FetalCompareFolderNodeVM folderNodeVM =
                        ChildNodes.FirstOrDefault(x => string.Equals(x.Name, folderName));
                    if (folderNodeVM == null)
                    {
                        folderNodeVM = new FetalCompareFolderNodeVM(folderName,
                            string.Format("{0} {1} {2}", Description, TranslateHelper.Translate(innerItem.CategoryName),
                                TranslateHelper.Translate(innerItem.ApplicationName)),
                            FetusIndex);
                        ChildNodes.Add(folderNodeVM);
                    }
                    // The item's integer name, read through its INamedObject<int> view, is used as
                    // the fetus index that selects the cell to fill.
                    folderNodeVM.AddFolder(((INamedObject<int>)innerItem).Name, innerItem.FeatureNodes);
                }
            }
        }
    }

    public class FetalCompareFolderNodeVM : OBNodeVmBase<FetalCompareFeatureNodeVM>, INamedObject<string>
    {
        public string Name { get; private set; }
        public IReadableList<int> FetusIndex { get; private set; }

        internal FetalCompareFolderNodeVM(string name, string description, IReadableList<int> fetalIndex)
        {
            FetusIndex = fetalIndex;
            Name = name;
            Description = description;
            IsShowHeader = true;
        }

        /// <summary>
        /// Merges one fetus's features into this folder by feature name, then lets each feature
        /// node copy the rows for that fetus.
        /// </summary>
        internal void AddFolder(int fetusIndex, INamedList<string, FeatureNode> featureNodes)
        {
            foreach (FeatureNode featureNode in featureNodes)
            {
                FetalCompareFeatureNodeVM fetalCompareFeatureNodeVM =
                    ChildNodes.FirstOrDefault(x => x.Name == featureNode.Name);
                if (fetalCompareFeatureNodeVM == null)
                {
                    fetalCompareFeatureNodeVM = new FetalCompareFeatureNodeVM(featureNode.Name, FetusIndex);
                    ChildNodes.Add(fetalCompareFeatureNodeVM);
                }

                fetalCompareFeatureNodeVM.AddFeatureNode(fetusIndex, featureNode);
            }
        }

        /// <summary>
        /// Every averaged info item goes into a single feature node named "OBInfo", which is reused
        /// if this method runs again.
        /// </summary>
        internal void AddFetalAvgUsOBInfo(OBInfoVM obInfoVm)
        {
            FetalCompareFeatureNodeVM fetalCompareFeatureNodeVM =
                    ChildNodes.FirstOrDefault(x => x.Name == "OBInfo");

            if (fetalCompareFeatureNodeVM == null)
            {
                fetalCompareFeatureNodeVM = new FetalCompareFeatureNodeVM("OBInfo", FetusIndex);
                ChildNodes.Add(fetalCompareFeatureNodeVM);
            }

            foreach (FetalAvgUsOBInfoVM innerItem in obInfoVm.FetalAvgUsObInfos)
            {
                fetalCompareFeatureNodeVM.AddFetalAvgUsOBInfo(innerItem);
            }
        }

        /// <summary>
        /// Keeps IsWorking equal to the opposite of IsEmpty, so a folder counts as working only
        /// while it has content.
        /// </summary>
        protected override void OnIsEmptyChanged()
        {
            base.OnIsEmptyChanged();
            IsWorking = !IsEmpty;
        }
    }

    /// <summary>
    /// One displayed value for one fetus, and its integer name is the fetal index, which lets a
    /// NamedList look cells up by fetus.
    /// </summary>
    public class FetalCompareValueCellVM : WSNodeVMBase, INamedObject<int>
    {
        public int FetalIndex { get; private set; }

        int INamedObject<int>.Name
        {
            get { return FetalIndex; }
        }

        public FetalCompareValueCellVM(int fetalIndex)
        {
            FetalIndex = fetalIndex;
            Description = string.Empty;
        }

        /// <summary>
        /// Overridden with an empty body, so a change of the editing state has no effect on a cell.
        /// </summary>
        protected override void OnIsEditingChanged()
        {
        }
    }

    public class FetalCompareRowVM : WSNodeVMBase
    {
        /// <summary>
        /// Keyed by fetus index through each cell's INamedObject&lt;int&gt; name.
        /// </summary>
        private readonly NamedList<int, FetalCompareValueCellVM> _workingCells;

        private Unit _unit;
        public string Name { get; private set; }

        public Unit Unit
        {
            get { return _unit; }
            private set
            {
                if (_unit != value)
                {
                    _unit = value;
                    RaisePropertyChanged(() => Unit);
                }
            }
        }

        public INamedList<int, FetalCompareValueCellVM> WorkingCells
        {
            get { return _workingCells; }
        }

        public IReadableList<int> FetalIndex { get; private set; }

        public FetalCompareRowVM(ValueRow valueRow, IReadableList<int> fetalIndex)
        {
            FetalIndex = fetalIndex;
            Unit = valueRow.Unit;

            Name = valueRow.Name;
            string str = string.Empty;

            // Indent depth is the row level plus one for non-primary rows, two spaces per step; a
            // non-primary row at level 1 gets four spaces.
            int num = valueRow.Level + (valueRow.IsPrimaryValueRow ? 0 : 1);
            for (int i = 0; i < num; i++)
            {
                str += "  ";
            }
            Description = str + valueRow.Description;

            _workingCells = new NamedList<int, FetalCompareValueCellVM>();

            // Cells follow the order of the fetus index list, and an empty list leaves the row
            // with no cells and marks it empty.
            foreach (int fetusIndex in fetalIndex)
            {
                _workingCells.Add(new FetalCompareValueCellVM(fetusIndex));
            }

            IsEmpty = _workingCells.Count <= 0;
        }

        /// <summary>
        /// Rows built from a paragraph have no unit, and a non-empty suffix is translated and
        /// appended in parentheses, as in "Description (Suffix)".
        /// </summary>
        public FetalCompareRowVM(ParagraphVM valueRow, IReadableList<int> fetalIndex)
        {
            FetalIndex = fetalIndex;
            Unit = Unit.None;

            Name = valueRow.Name;
            string str = string.Empty;
            Description = str + string.Format("{0}", TranslateHelper.Translate(valueRow.Description));
            if (!string.IsNullOrEmpty(valueRow.Suffix))
            {
                Description = string.Format("{0} ({1})", Description, TranslateHelper.Translate(valueRow.Suffix));
            }
            _workingCells = new NamedList<int, FetalCompareValueCellVM>();

            foreach (int fetusIndex in fetalIndex)
            {
                _workingCells.Add(new FetalCompareValueCellVM(fetusIndex));
            }

            IsEmpty = _workingCells.Count <= 0;
        }

        /// <summary>
        /// Float values are formatted with this row's unit and take the first formatted string,
        /// while other values take the second entry of FormatedValues; a null value or an index
        /// without a cell only logs an error and leaves cells unchanged.
        /// </summary>
        internal void UpdateCell(int fetusIndex, ValueBase value)
        {
            FetalCompareValueCellVM cell = _workingCells.TryGetItem(fetusIndex);
            if (value != null && cell != null)
            {
                var floatValue = value as FloatValue;
                if (floatValue != null)
                {
                    var values =
                             FloatValue.FormateValue(floatValue, Unit);
                    string result = values[0];
                    // The percentile is appended in brackets after two spaces only when growth
                    // index, percentile and a non-Normal status are all present, so normal results
                    // show the bare value.
                    if (floatValue.FetalGrowthIndex != null && floatValue.FetalGrowthIndex.Percentile != null &&
                        floatValue.FetalGrowthIndex.Percentile.Status != GrowthIndexValueStatus.Normal)
                    {
                        result = string.Format("{0}  [{1}]", result, floatValue.FetalGrowthIndex.Percentile);
                    }
                    cell.Description = result;
                }
                else
                {
                    cell.Description = value.FormatedValues[1];
                }
            }
            else
            {
                Logger.WriteLineError("Update ObFetalRowVM cells error: fetus{0}", fetusIndex);
            }
        }

        /// <summary>
        /// Writes an already formatted string into the fetus's cell; a null string or unknown index
        /// is logged and ignored.
        /// </summary>
        internal void UpdateCell(int fetusIndex, string value)
        {
            FetalCompareValueCellVM cell = _workingCells.TryGetItem(fetusIndex);
            if (value != null && cell != null)
            {
                cell.Description = value;
            }
            else
            {
                Logger.WriteLineError("Update ObFetalRowVM cells error: fetus{0}", fetusIndex);
            }
        }

        protected override void OnIsEditingChanged()
        {
        }
    }

    /// <summary>
    /// Rows of one named feature, each row keyed by name and holding one cell per fetus.
    /// </summary>
    public class FetalCompareFeatureNodeVM : WSNodeVMBase
    {
        public string Name { get; private set; }
        public ObservableCollection<FetalCompareRowVM> Rows { get; private set; }
        public IReadableList<int> FetusIndex { get; private set; }

        public FetalCompareFeatureNodeVM(string name, IReadableList<int> fetalIndex)
        {
            FetusIndex = fetalIndex;
            Name = name;

            Rows = new ObservableCollection<FetalCompareRowVM>();
        }

        internal void AddFeatureNode(int fetusIndex, FeatureNode featureNode)
        {
            // Ignores a null node, a node whose name differs from this feature's, or a node with
            // no working column, so nothing is added for it.
            if (featureNode == null || !string.Equals(featureNode.Name, Name) || !featureNode.Columns.Any(x => x.IsWorking))
            {
                return;
            }

            foreach (WorkSheetRow workSheetRow in featureNode.Rows)
            {
                // Only value rows are copied; other worksheet row kinds are skipped.
                ValueRow valueRow = workSheetRow as ValueRow;
                if (valueRow != null)
                {
                    // The first fetus to bring a row name creates the row, fixing its unit and
                    // description, and later fetuses only fill their own cells.
                    FetalCompareRowVM compareRowVM = Rows.FirstOrDefault(x => string.Equals(x.Name, valueRow.Name));
                    if (compareRowVM == null)
                    {
                        compareRowVM = new FetalCompareRowVM(valueRow, FetusIndex);
                        Rows.Add(compareRowVM);
                    }
                    compareRowVM.UpdateCell(fetusIndex, valueRow.Result);
                }
            }
        }

        /// <summary>
        /// The fetus index for these cells comes from the averaged info item itself, not from a
        /// parameter.
        /// </summary>
        internal void AddFetalAvgUsOBInfo(FetalAvgUsOBInfoVM fetalAvgUsObInfoVm)
        {
            if (fetalAvgUsObInfoVm == null)
            {
                return;
            }
            foreach (ParagraphVM paragraphVm in fetalAvgUsObInfoVm.ParagraphVMs)
            {
                if (paragraphVm != null)
                {
                    FetalCompareRowVM compareRowVM = Rows.FirstOrDefault(x => string.Equals(x.Name, paragraphVm.Name));
                    if (compareRowVM == null)
                    {
                        compareRowVM = new FetalCompareRowVM(paragraphVm, FetusIndex);
                        Rows.Add(compareRowVM);
                    }
                    compareRowVM.UpdateCell(fetalAvgUsObInfoVm.FetalIndex, paragraphVm.GetValueAsString());
                }
            }
        }

        protected override void OnIsEditingChanged()
        {
        }

        /// <summary>
        /// Rows are watched only while the node is active, and emptiness is recomputed on
        /// activation because changes made while inactive were not observed.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                Rows.CollectionChanged += OnRowsChanged;
                // Empty when there are no rows or every row is empty.
                IsEmpty = !Rows.Any(x => !x.IsEmpty);
            }
            else
            {
                Rows.CollectionChanged -= OnRowsChanged;
            }
        }

        /// <summary>
        /// Runs only when rows are added, removed or replaced, not when an existing row's own
        /// IsEmpty changes.
        /// </summary>
        private void OnRowsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            IsEmpty = !Rows.Any(x => !x.IsEmpty);
        }
    }
}
