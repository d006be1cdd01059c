/*
 * Feeds a report's worksheet section from an exam's scan nodes. OnUpdate rebuilds a list of
 * selectable items, one per non-empty ScanNode, and preselects one. Each item's selection callback
 * adds or removes its node in WorkSheet.ScanNodes, and the section counts as working only while
 * that collection holds at least one node. Activation is passed through to the worksheet.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
    public class WorkSheetSection : ReportSectionBase
    {
        /// <summary>
        /// Backing list for ScanNodes; only this class changes it.
        /// </summary>
        private readonly ObservableCollection<ScanNodeInfoVM> _scanNodes;
        public ReadOnlyObservableCollection<ScanNodeInfoVM> ScanNodes { get; private set; }
        public int ColumnsMaxCount { get { return FeatureNode.DefaultMaxColumnsCount; } }

        public override bool IsWorking
        {
            get { return WorkSheet.ScanNodes.Count > 0; }
        }

        public WorkSheetViewModel WorkSheet { get; private set; }

        public WorkSheetSection()
            : base("WorkSheet")
        {
            _scanNodes = new ObservableCollection<ScanNodeInfoVM>();
            ScanNodes = _scanNodes.AsReadOnly();
            WorkSheet = new WorkSheetViewModel();
        }

        protected override void OnUpdate(ExamInfo currentExam)
        {
            base.OnUpdate(currentExam);

            // Both lists are emptied before the rebuild, so a null exam leaves no items and
            // IsWorking false.
            using (WorkSheet.ScanNodes.LockOnCollectionChanged())
            {
                WorkSheet.ScanNodes.Clear();
                WorkSheet.OBInfoVM.UpdateExamInfo(currentExam);

                _scanNodes.Clear();
                if (currentExam != null)
                {
                    string currentScanNodeId = ScanNodeContext.GetCurrentScanNodeId(currentExam);

                    foreach (IScanNode node in currentExam.ScanNodes)
                    {
                        var scanNode = node as ScanNode;
                        if (scanNode != null && scanNode.IsEmpty == false)
                        {
                            _scanNodes.Add(new ScanNodeInfoVM(scanNode, OnScanNodeIsSelectedChanged));
                        }
                    }

                    // Prefers the item named after the exam's current scan node id and otherwise
                    // takes the last item. Example: for nodes A, B, C with current id B, B is
                    // selected; if the id matches none of them, C is.
                    var selectedScanNodeItem = _scanNodes.FirstOrDefault(x => x.Name == currentScanNodeId) ?? _scanNodes.LastOrDefault();
                    if (selectedScanNodeItem != null)
                    {
                        selectedScanNodeItem.IsSelected = true;
                    }
                }
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            WorkSheet.IsActive = IsActive;
        }

        /// <summary>
        /// A selected item adds its node only once, because Contains guards against duplicates. A
        /// deselected item, or one whose ScanNode is null, goes to the removal branch, which does
        /// nothing when the node is absent.
        /// </summary>
        private void OnScanNodeIsSelectedChanged(ScanNodeInfoVM scanNodeInfo)
        {
            if (scanNodeInfo != null)
            {
                if (scanNodeInfo.IsSelected && scanNodeInfo.ScanNode != null)
                {
                    if (!WorkSheet.ScanNodes.Contains(scanNodeInfo.ScanNode))
                    {
                        WorkSheet.ScanNodes.Add(scanNodeInfo.ScanNode);
                    }
                }
                else
                {
                    if (WorkSheet.ScanNodes.Contains(scanNodeInfo.ScanNode))
                    {
                        WorkSheet.ScanNodes.Remove(scanNodeInfo.ScanNode);
                    }
                }
            }
        }
    }
}
