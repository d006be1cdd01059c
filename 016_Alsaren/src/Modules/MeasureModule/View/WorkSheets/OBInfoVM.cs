/*
 * Serves as the view model for the obstetric part of a measurement worksheet, built from two
 * inputs. UpdateExamInfo takes the exam record and fills the LMP/BBT, gestational age and due date
 * paragraphs, then builds one BPS node view model per fetus. UpdateScanNodes takes the scan nodes
 * and regroups their AvgUsOBInfo items into per-fetus average-US and feature collections, then
 * calls UpdateFetalCompareScanNodes to rebuild the sorted fetus index list and the comparison
 * nodes. Changes to IsActive, IsEditing and Statistic are pushed down to the child view models,
 * and children report back through callbacks that raise the summary properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Services;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Utilities;


namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    /// <summary>
    /// Holds the child collections privately and exposes them as read-only wrappers created once in
    /// the constructor, so rebuilding means clearing and refilling the same instances.
    /// </summary>
    public class OBInfoVM : ActivableViewModel
    {
        #region Fields

        private readonly WorkSheetViewModel _workSheetViewModel;
        /// <summary>
        /// This field is replaced with a new list on every compare rebuild rather than cleared, so
        /// anyone holding the old FetusIndex reference must re-read it after the FetusIndex change
        /// notification.
        /// </summary>
        private NotificationList<int> _fetalIndex = new NotificationList<int>();
        private readonly ObservableCollection<FetalCompareScanNodeVM> _fetalCompareScanNodes;
        /// <summary>
        /// Copied from OBInfo.GestationalAge whatever the gestational age origin is, and reset to
        /// null when no exam is loaded.
        /// </summary>
        internal int? _gestationalAgeByLMP = null;
        private readonly ObservableCollection<FetalAvgUsOBInfoVM> _fetalAvgUsObInfos;

        private readonly ObservableCollection<OBFeaturesFetalNodeVM> _obFeaturesFetalNodeVms;
        private readonly ObservableCollection<FetalBPSInfoNodeVm> _bpsInfoNodes;
        private bool _fetalCompare;
        private StatisticEnum _statistic = StatisticEnum.Average;
        private bool _isEditing;
        /// <summary>
        /// True only when the last UpdateScanNodes call saw no scan node whose CategoryName is
        /// "OB".
        /// </summary>
        private bool _isBPSInfoValid;

        #endregion

        #region Properties

        public ParagraphVM<DateTime> LMPBBT { get; private set; }
        public ParagraphStringVM GestationalAge { get; private set; }
        public ParagraphVM<DateTime> EstimateDueDate { get; private set; }

        public ReadOnlyObservableCollection<FetalAvgUsOBInfoVM> FetalAvgUsObInfos { get; private set; }
        public IReadableList<int> FetusIndex
        {
            get
            {
                return _fetalIndex;
            }
        }
        public ReadOnlyObservableCollection<FetalCompareScanNodeVM> FetalCompareScanNodes { get; private set; }
        public ReadOnlyObservableCollection<OBFeaturesFetalNodeVM> OBFeaturesFetalNodes { get; private set; }
        public ReadOnlyObservableCollection<FetalBPSInfoNodeVm> BPSInfoNodes { get; private set; }

        /// <summary>
        /// The FetusIndex notification is raised as well so that bindings depending on compare mode
        /// re-read the index list.
        /// </summary>
        public bool FetalCompare
        {
            get { return _fetalCompare; }
            internal set
            {
                if (_fetalCompare != value)
                {
                    _fetalCompare = value;
                    RaisePropertyChanged(() => this.FetalCompare);

                    RaisePropertyChanged(() => this.FetusIndex);
                }
            }
        }
        /// <summary>
        /// With fetus indexes {0, 1} the count is 2, so comparison is possible; a single fetus or
        /// none gives false.
        /// </summary>
        internal bool CanFetalCompare
        {
            get
            {
                return FetusIndex.Count > 1;
            }
        }


        internal DateTime ExamDateTime { get; private set; }
        public int ColumnsMaxCount
        {
            get
            {
                return FetusNode.DefaultOBItemMaxColumnsCount;
            }
        }
        internal bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                if (_isEditing != value)
                {
                    _isEditing = value;
                    OnIsEditingChanged();
                }
            }
        }
        /// <summary>
        /// True when there are no feature nodes at all or when every one of them reports IsEmpty.
        /// </summary>
        public bool IsOBFetureNodesEmpty
        {
            get
            {
                return !_obFeaturesFetalNodeVms.Any(x => !x.IsEmpty);
            }
        }
        public bool HasWorkingOBFetureNodes
        {
            get
            {
                return _obFeaturesFetalNodeVms.Any(x => x.IsWorking);
            }
        }
        public bool HasValidFetalAvgInfo
        {
            get
            {
                return _fetalAvgUsObInfos.Any(x => !x.IsEmpty);
            }
        }
        /// <summary>
        /// Needs an "OB" scan node to have been seen in the last UpdateScanNodes call and at least
        /// one BPS node reporting IsValid.
        /// </summary>
        public bool HasWorkingBPSInfo
        {
            get
            {
                return !_isBPSInfoValid && _bpsInfoNodes.Any(x => x.IsValid);
            }
        }

        /// <summary>
        /// Set only in UpdateScanNodes and announced again when IsEditing changes.
        /// </summary>
        public bool IsBPSInfoInvalid
        {
            get;
            private set;
        }
        /// <summary>
        /// Feature nodes get the new statistic only while editing, but the worksheet view model is
        /// updated on every change.
        /// </summary>
        public StatisticEnum Statistic
        {
            get
            {
                return _statistic;
            }
            set
            {
                if (_statistic != value)
                {
                    _statistic = value;
                    if (IsEditing)
                    { 
                        foreach (var obVM in this._obFeaturesFetalNodeVms)
                        {
                            foreach (var childVM in obVM.ChildNodes)
                            {
                                foreach (var featureNode in childVM.FetalAvgUsObInfo.FeatureNodes)
                                {
                                    featureNode.Statistic = this._statistic;
                                }
                            }
                        }
                    }
                    _workSheetViewModel.Statistic = this._statistic;
                    RaisePropertyChanged(() => Statistic);
                }
            }
        }

        /// <summary>
        /// Read from the product settings on each access; when the key is missing the default of 1
        /// makes EDD supported.
        /// </summary>
        public bool SupportEDD
        {
            get
            {
                return ResourceManager.GetValue<int>("Product-GeneralSpecification", "SupportEDD", 1) == 1;
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// All three paragraphs start disabled and hidden, and ExamDateTime starts at
        /// DateTime.MinValue, the same value used when no exam is loaded.
        /// </summary>
        public OBInfoVM(WorkSheetViewModel workSheetViewModel)
        {
            this._workSheetViewModel = workSheetViewModel;
            this._fetalAvgUsObInfos = new ObservableCollection<FetalAvgUsOBInfoVM>();
            FetalAvgUsObInfos = _fetalAvgUsObInfos.AsReadOnly();

            LMPBBT = new ParagraphVM<DateTime>("LMP")
            {
                IsEnabled = false,
                IsVisible = false,
            };
            GestationalAge = new ParagraphStringVM("GestationalAge", null, "LMP", 1024)
            {
                IsEnabled = false,
                IsVisible = false,
            };
            EstimateDueDate = new ParagraphVM<DateTime>("EstimateDueDate", null, "LMP")
            {
                IsEnabled = false,
                IsVisible = false,
            };
            this.ExamDateTime = DateTime.MinValue;
            this._fetalCompareScanNodes = new ObservableCollection<FetalCompareScanNodeVM>();
            this.FetalCompareScanNodes = _fetalCompareScanNodes.AsReadOnly();

            this._obFeaturesFetalNodeVms = new ObservableCollection<OBFeaturesFetalNodeVM>();
            this.OBFeaturesFetalNodes = this._obFeaturesFetalNodeVms.AsReadOnly();

            this._bpsInfoNodes = new ObservableCollection<FetalBPSInfoNodeVm>();
            this.BPSInfoNodes = this._bpsInfoNodes.AsReadOnly();
        }
        #endregion

        #region Methods

        /// <summary>
        /// The BPS nodes are cleared first, so a null exam leaves none and a new exam never mixes
        /// with the previous one.
        /// </summary>
        public void UpdateExamInfo(ExamInfo examInfo)
        {
            this._bpsInfoNodes.Clear();
            // With no exam, every paragraph is reset to its empty value and hidden.
            if (examInfo == null)
            {
                this.ExamDateTime = DateTime.MinValue;
                this.LMPBBT.Value = DateTime.MinValue;
                this.LMPBBT.IsVisible = false;
                this.GestationalAge.Value = string.Empty;
                this.GestationalAge.IsVisible = false;
                this.EstimateDueDate.Value = DateTime.MinValue;
                this.EstimateDueDate.IsVisible = false;
                _gestationalAgeByLMP = null;

            }
            else
            {
                this.ExamDateTime = examInfo.ExamDate;
                // The origin decides which date LMPBBT shows and which translated label becomes
                // the GA and EDD suffix; for None and AverageUS, a recorded BBT is preferred over
                // LMP.
                switch (examInfo.OBInfo.GestationalAgeOrigin)
                {
                    // With no origin, the label shown is the literal "GA" translation.
                    case GestationalAgeOrigin.None:
                        string suffix;
                        if (examInfo.OBInfo.BBT != null)
                        {
                            this.LMPBBT.Value = examInfo.OBInfo.BBT ?? DateTime.MinValue;
                            this.LMPBBT.Description = TranslateHelper.Translate("BBT", true);
                            this.LMPBBT.IsVisible = true;
                        }
                        else
                        {
                            this.LMPBBT.Value = examInfo.OBInfo.LMP ?? DateTime.MinValue;
                            this.LMPBBT.Description = TranslateHelper.Translate("LMP", true);
                            this.LMPBBT.IsVisible = examInfo.OBInfo.LMP != null;
                        }
                        this.EstimateDueDate.Suffix = this.GestationalAge.Suffix = suffix = TranslateHelper.Translate("GA", true);
                        break;
                    case GestationalAgeOrigin.LMP:
                        this.LMPBBT.Value = examInfo.OBInfo.LMP ?? DateTime.MinValue;
                        this.EstimateDueDate.Suffix = this.GestationalAge.Suffix = suffix = TranslateHelper.Translate("LMP", true);
                        this.LMPBBT.Description = TranslateHelper.Translate("LMP", true);
                        this.LMPBBT.IsVisible = examInfo.OBInfo.LMP != null;
                        break;
                    case GestationalAgeOrigin.BBT:
                        this.LMPBBT.Value = examInfo.OBInfo.BBT ?? DateTime.MinValue;
                        this.EstimateDueDate.Suffix = this.GestationalAge.Suffix = suffix = TranslateHelper.Translate("BBT", true);
                        this.LMPBBT.Description = TranslateHelper.Translate("BBT", true);
                        this.LMPBBT.IsVisible = examInfo.OBInfo.BBT != null;
                        break;
                    case GestationalAgeOrigin.AverageUS:
                        if (examInfo.OBInfo.BBT != null)
                        {
                            this.LMPBBT.Value = examInfo.OBInfo.BBT ?? DateTime.MinValue;
                            this.LMPBBT.IsVisible = true;
                            this.LMPBBT.Description = TranslateHelper.Translate("BBT", true);
                        }
                        else
                        {
                            this.LMPBBT.Value = examInfo.OBInfo.LMP ?? DateTime.MinValue;
                            this.LMPBBT.Description = TranslateHelper.Translate("LMP", true);
                            this.LMPBBT.IsVisible = examInfo.OBInfo.LMP != null;
                        }
                        this.EstimateDueDate.Suffix = this.GestationalAge.Suffix = suffix = TranslateHelper.Translate("Avg.US", true);
                        break;
                }
             
                // A null gestational age is passed on as int.MinValue and hidden through IsVisible
                // below; the value is converted from weeks to the unit chosen in the measure
                // settings.
                this.GestationalAge.UpdateValue(examInfo.OBInfo.GestationalAge ?? int.MinValue, Unit.week, MeasureSettingVM.Instance.GAUnit);
                this.GestationalAge.IsVisible = examInfo.OBInfo.GestationalAge != null;

                this.EstimateDueDate.Value = examInfo.OBInfo.EstimateDueDate ?? DateTime.MinValue;
                this.EstimateDueDate.IsVisible = examInfo.OBInfo.EstimateDueDate != null;
                this._gestationalAgeByLMP = examInfo.OBInfo.GestationalAge;


                // The fetus count defaults to 1, so an exam without FetusNumber still gets one BPS
                // node.
                int num = 1;
                if (examInfo.OBInfo.FetusNumber != null)
                {
                    num = examInfo.OBInfo.FetusNumber.Value;
                }

                // With FetusNumber 3, nodes for indexes 0, 1 and 2 are wrapped; any index that has
                // no FetalBPSInfoNode yet is created and added to the exam's own list, so this
                // call changes the ExamInfo passed in.
                for (var i = 0; i < num; i++)
                {
                    FetalBPSInfoNode bpsInfoNode = examInfo.FetalBPSInfoNodes.TryGetItem(i) as FetalBPSInfoNode;
                    if (bpsInfoNode == null)
                    {
                        bpsInfoNode = new FetalBPSInfoNode(i);
                        examInfo.FetalBPSInfoNodes.Add(bpsInfoNode);
                    }
                    this._bpsInfoNodes.Add(new FetalBPSInfoNodeVm(i, bpsInfoNode, this.OnUpdateBPSIsWorking));
                }
            }
        }
        /// <summary>
        /// Old child view models are deactivated before the collections are cleared, so the
        /// discarded instances are no longer active.
        /// </summary>
        internal void UpdateScanNodes(IList<ScanNode> scanNodes)
        {
            foreach (var fetalAvgUsObInfoVM in this._fetalAvgUsObInfos)
            {
                fetalAvgUsObInfoVM.IsActive = false;
            }
            foreach (var v in this._obFeaturesFetalNodeVms)
            {
                v.IsActive = false;
            }
            this._fetalAvgUsObInfos.Clear();
            this._obFeaturesFetalNodeVms.Clear();
            // Collects the handles returned by the lock calls on newly created view models; they
            // are released only after every item has been added.
            var disposers = new List<IDisposable>();


            var isBPSInfoInvalid = false;
            foreach (var scanNode in scanNodes)
            {
                // A single scan node in the "OB" category is enough to mark BPS as not valid for
                // the whole update.
                if (string.Equals(scanNode.CategoryName, "OB"))
                {
                    isBPSInfoInvalid = true;
                }
                foreach (var item in scanNode)
                {
                    var ob = item.AvgUsOBInfo;
                    if (ob == null)
                    {
                        continue;
                    }
                    // Only items with valid average values go into the average-US group, and an
                    // existing group is reused when its FetalIndex equals ob.Name.
                    if (ob.HasValideAvgValues)
                    {
                        FetalAvgUsOBInfoVM fetal = this._fetalAvgUsObInfos.FirstOrDefault(x => x.FetalIndex == ob.Name);
                        if (fetal == null)
                        {
                            fetal = new FetalAvgUsOBInfoVM(item.FetusIndex, this)
                            {
                                 IsActive = IsActive
                            };
                            // Locking the new group's collection and updates here means the many
                            // Add calls in this loop are batched until the handles are disposed.
                            disposers.Add(fetal.FetusObInfoNodes.LockOnCollectionChanged());
                            disposers.Add(fetal.LockOnUpdate());
                            this._fetalAvgUsObInfos.Add(fetal);
                        }
                        fetal.FetusObInfoNodes.Add(ob);
                    }

                    // The feature grouping is independent of the average check above, so a
                    // non-empty item can appear in the features list without appearing in the
                    // averages list.
                    if (!ob.IsEmpty)
                    {
                        var v = this._obFeaturesFetalNodeVms.FirstOrDefault(x => x.Name == ob.Name);
                        if (v == null)
                        {
                            v = new OBFeaturesFetalNodeVM(item.FetusIndex, this.OnUpdateIsWorking, this.OnUpdateIsEmpty)
                            {
                                IsActive = IsActive,
                            };
                            disposers.Add(v.FetusObInfoNodes.LockOnCollectionChanged());
                            this._obFeaturesFetalNodeVms.Add(v);
                        }
                        v.FetusObInfoNodes.Add(ob);
                    }
                }
            }
            // Disposing releases every lock taken above, after both groupings are complete.
            foreach (IDisposable disposer in disposers)
            {
                disposer.Dispose();
            }
            this._isBPSInfoValid = !isBPSInfoInvalid;
            // BPS is shown as invalid either when no "OB" scan node was found or when the optional
            // "Biophysical Profile Score" feature is not set to 1; that setting defaults to 0, so
            // the feature is off unless it is configured.
            this.IsBPSInfoInvalid = this._isBPSInfoValid ||
                                    ResourceManager.GetValue<int>("Product-OptionalFeatures", "Biophysical Profile Score", 0) != 1;

            // The summary flags are read from the rebuilt collections, so they are announced only
            // after all grouping has finished.
            RaisePropertyChanged(() => IsOBFetureNodesEmpty);
            RaisePropertyChanged(() => HasValidFetalAvgInfo);
            RaisePropertyChanged(() => HasWorkingOBFetureNodes);
            RaisePropertyChanged(() => IsBPSInfoInvalid);
            RaisePropertyChanged(() => HasWorkingBPSInfo);
            // The comparison view is rebuilt from the same scan nodes so that it matches the new
            // groupings.
            this.UpdateFetalCompareScanNodes(scanNodes);
        }

        /// <summary>
        /// For example, if scan node A has items for fetuses 1 and 0 and scan node B has only empty
        /// items or items with a negative index, the index list becomes [0, 1] and only A counts as
        /// valid; this produces a summary "OBInfo" compare node followed by one node for A.
        /// </summary>
        internal void UpdateFetalCompareScanNodes(IList<ScanNode> scanNodes)
        {
            // A fresh list instance is used here, which the new compare nodes receive below.
            this._fetalIndex = new NotificationList<int>();
            foreach (var fetalCompareScanNodeVm in this._fetalCompareScanNodes)
            {
                fetalCompareScanNodeVm.IsActive = false;
            }
            this._fetalCompareScanNodes.Clear();

            var validScanNodes = new List<ScanNode>();

            // An empty scanNodes list leaves FetusIndex empty, so no compare nodes are created.
            if (scanNodes.Count > 0)
            {
                var list = new List<int>();

                foreach (var scanNode in scanNodes)
                {
                    var validFlag = false;
                    foreach (var item in scanNode)
                    {
                        // Empty items and items with a negative fetus index neither add an index
                        // nor make their scan node count as valid.
                        if (item.IsEmpty)
                        {
                            continue;
                        }
                        if (item.FetusIndex < 0)
                        {
                            continue;
                        }

                        validFlag = true;

                        // Indexes are kept distinct and then sorted, so [2, 0, 2] becomes [0, 2].
                        if (!list.Contains(item.FetusIndex))
                        {
                            list.Add(item.FetusIndex);
                        }
                    }
                    if (validFlag)
                    {
                        validScanNodes.Add(scanNode);
                    }
                }

                list.Sort();

                _fetalIndex.AddRange(list);
            }
            RaisePropertyChanged(() => FetusIndex);

            // Compare nodes exist only when two or more distinct fetus indexes were found;
            // otherwise the collection stays empty after the clear above.
            if (CanFetalCompare)
            {
                // The first compare node is the translated "OBInfo" summary, and each valid scan
                // node follows in input order; all of them share the same index list.
                this._fetalCompareScanNodes.Add(new FetalCompareScanNodeVM(TranslateHelper.Translate("OBInfo", true), this, this._fetalIndex)
                                                    {
                                                        IsActive = IsActive
                                                    });
                foreach(var scanNode in validScanNodes)
                {    
                    this._fetalCompareScanNodes.Add(new FetalCompareScanNodeVM(scanNode, this._fetalIndex)
                    {
                        IsActive = IsActive
                    });
                }
            }
        }

        #region Logic

        /// <summary>
        /// Forwards the editing flag to both child collections and announces IsBPSInfoInvalid again
        /// so bindings refresh while editing is toggled.
        /// </summary>
        private void OnIsEditingChanged()
        {
            foreach (var fetalAvg in this.FetalAvgUsObInfos)
            {
                fetalAvg.IsEditing = this.IsEditing;
            }
            foreach (var fetalOBFeature in this.OBFeaturesFetalNodes)
            {
                fetalOBFeature.IsEditing = this.IsEditing;
            }
            RaisePropertyChanged(() => IsBPSInfoInvalid);
        }

        /// <summary>
        /// Runs after the base handling and pushes the new active state to every child in all three
        /// collections, matching how new children are created with the current IsActive value.
        /// </summary>
        protected override void  OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            foreach (var avgUsUsInfo in this.FetalAvgUsObInfos)
            {
                avgUsUsInfo.IsActive = this.IsActive;
            }
            foreach (var obFeaturesInfo in this.OBFeaturesFetalNodes)
            {
                obFeaturesInfo.IsActive = this.IsActive;
            }
            foreach (var fetalCompareScanNode in this.FetalCompareScanNodes)
            {
                fetalCompareScanNode.IsActive = this.IsActive;
            }
        }

        /// <summary>
        /// Passed to each feature node view model so that a change in its working state is
        /// reflected in HasWorkingOBFetureNodes.
        /// </summary>
        private void OnUpdateIsWorking()
        {
            this.RaisePropertyChanged(() => this.HasWorkingOBFetureNodes);
        }
        /// <summary>
        /// Passed to each BPS node view model; it re-announces HasWorkingBPSInfo when that node
        /// changes.
        /// </summary>
        private void OnUpdateBPSIsWorking()
        {
            RaisePropertyChanged(() => this.HasWorkingBPSInfo);
        }
        /// <summary>
        /// Passed to feature node view models so that IsOBFetureNodesEmpty is re-evaluated when a
        /// node's emptiness changes.
        /// </summary>
        private void OnUpdateIsEmpty()
        {
            RaisePropertyChanged(() => this.IsOBFetureNodesEmpty);
        }
        #endregion
        #endregion
    }
}
