/*
 * Averages one fetus's ultrasound OB results into worksheet paragraphs: gestational age, due date,
 * fetal weight, and the age and due date derived from that weight. The owner fills
 * FetusObInfoNodes. Each change to that list rewires Updated subscriptions, recomputes the results
 * through OnUpdate and reconciles the chosen EFW method across the nodes. OnUpdate averages the
 * valid node values, converts weights to grams, and writes the values and their visibility into
 * the five paragraphs exposed through ParagraphVMs. Node events trigger a recomputation only while
 * IsActive is true, and LockOnUpdate lets a caller suspend recomputation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    /// <summary>
    /// Its INamedObject&lt;int&gt; name is the fetal index passed to the constructor, which is also
    /// exposed through FetalIndex.
    /// </summary>
    public class FetalAvgUsOBInfoVM : WSNodeVMBase, INamedObject<int>
    {
        // ReSharper disable once InconsistentNaming
        private readonly int _fetalIndex;

        // ReSharper disable once InconsistentNaming
        private readonly OBInfoVM _parent;

        // ReSharper disable once InconsistentNaming
        private readonly NotificationList<IFetusOBInfoNode> _fetalAvgUsObInfos;

        /// <summary>
        /// Fixed list of the five result paragraphs in display order, filled once in the
        /// constructor and exposed read-only through ParagraphVMs.
        /// </summary>
        private readonly NotificationList<ParagraphVM> _paragraphVMs;

        internal NotificationList<IFetusOBInfoNode> FetusObInfoNodes
        {

            get
            {
                return _fetalAvgUsObInfos;
            }
        }

        #region Properties

        /// <summary>
        /// Backing field for SelectedEFWMethod; while it is null, OnUpdate skips every weight-based
        /// age, due date and percentile result.
        /// </summary>
        private IEFWMethod _selectedEFWMethod;

        public ParagraphVM<DateTime> EstimateDueDate { get; private set; }

        public ParagraphStringVM GestationalAge { get; private set; }

        public ParagraphStringVM EFW { get; private set; }

        public ParagraphVM<DateTime> EstimateDueDateByEFW { get; private set; }

        public ReadOnlyObservableCollection<IEFWMethod> EFWMethods { get; private set; }

        public IEFWMethod SelectedEFWMethod
        {
            get
            {
                return _selectedEFWMethod;
            }
            set
            {
                // Assigning the current method again does nothing, so nodes are not reassigned and
                // no change notification is raised.
                if (!Equals(_selectedEFWMethod, value))
                {
                    _selectedEFWMethod = value;
                    // Every current node is switched to the new method, which keeps the nodes'
                    // methods matched to the selection.
                    foreach (var fetusOBInfoNode in _fetalAvgUsObInfos)
                    {
                        fetusOBInfoNode.EFWMethod = _selectedEFWMethod;
                    }
                    this.RaisePropertyChanged(() => this.SelectedEFWMethod);
                }
            }
        }

        public ParagraphStringVM GestationalAgeByEFW { get; private set; }

        #endregion

        #region INamedObject<int> 接口
        int INamedObject<int>.Name
        {
            get { return _fetalIndex; }
        }
        #endregion

        public int FetalIndex
        {
            get { return _fetalIndex; }
        }

        public IReadableList<ParagraphVM> ParagraphVMs
        {
            get { return _paragraphVMs; }
        }

        /// <summary>
        /// Removed nodes lose their Updated handler, and added nodes get it only while active. This
        /// matches OnIsActiveChanged, so activating later does not add a second subscription.
        /// </summary>
        private void OnFetalVagUsOBInfoCollectionChanged(object sender, CollectionChangedArgs<IFetusOBInfoNode> e)
        {
            foreach (var value in e.RemovedItems)
            {
                value.Updated -= this.OnFetalAvaOBInfoValueChanged;
            }

            foreach (var value in e.AddedItems)
            {
                if (this.IsActive)
                    value.Updated += this.OnFetalAvaOBInfoValueChanged;
            }

            // Results are recomputed before the method is reconciled, and the SelectedEFWMethod
            // setter does not call OnUpdate itself.
            this.OnUpdate();

            // e.AddedItems.Last().EFWMethod 不能设置为空，其他地方会用到
            var lastNote = e.AddedItems.LastOrDefault(x => x != null && x.EFWMethod != null);
            // An added node that already carries a method wins, and the last such node is used;
            // otherwise the first available method is taken, but only if nothing is selected yet.
            // Example: added A with no method and B with M2, while M1 is selected, gives M2, and
            // the setter then puts M2 on every node.
            if (lastNote != null || this.SelectedEFWMethod == null)
                this.SelectedEFWMethod = lastNote != null ? lastNote.EFWMethod : this.EFWMethods.FirstOrDefault();
            // Nodes still without a method, for example when no added node carried one and the
            // existing selection was kept, receive the current selection.
            foreach (var value in e.AddedItems)
            {
                if (value != null && value.EFWMethod == null && this.SelectedEFWMethod != null)
                    value.EFWMethod = this.SelectedEFWMethod;
            }
        }

        /// <summary>
        /// EFWMethods is a read-only snapshot of EFW.AvailableMethods taken here. All five
        /// paragraphs start disabled, and the two weight-based ones share the "ByEFW" argument and
        /// use their plain counterparts' descriptions.
        /// </summary>
        public FetalAvgUsOBInfoVM(int fetalIndex, OBInfoVM parent)
        {
            // Created before the node list, because the list's change handler reaches OnUpdate,
            // which reads _updateBreaker.
            _updateBreaker = new ProcessingBreaker(this.OnUpdate);

            this._fetalAvgUsObInfos = new NotificationList<IFetusOBInfoNode>(this.OnFetalVagUsOBInfoCollectionChanged, 4);

            this._fetalIndex = fetalIndex;
            this._parent = parent;
            this.Description = FetusNode.ParseFetusDescription(_fetalIndex);

            var efw = new ObservableCollection<IEFWMethod>();
            efw.AddRange(Alsaren.Modules.MeasureModule.Primitives.EFW.EFW.AvailableMethods);
            EFWMethods = efw.AsReadOnly();

            GestationalAge = new ParagraphStringVM("GestationalAge") { IsEnabled = false };
            EstimateDueDate = new ParagraphVM<DateTime>("EstimateDueDate") { IsEnabled = false };
            this.EFW = new ParagraphStringVM("EstimatedFetalEeight") { IsEnabled = false };
            this.GestationalAgeByEFW = new ParagraphStringVM("GestationalAgeByEFW", null, "ByEFW") { IsEnabled = false, Description = "GestationalAge" };
            this.EstimateDueDateByEFW = new ParagraphVM<DateTime>("EstimateDueDateByEFW", null, "ByEFW") { IsEnabled = false, Description = "EstimateDueDate" };

            this._paragraphVMs = new NotificationList<ParagraphVM>();
            this._paragraphVMs.Add(this.GestationalAge);
            this._paragraphVMs.Add(this.EstimateDueDate);
            this._paragraphVMs.Add(this.EFW);
            this._paragraphVMs.Add(this.GestationalAgeByEFW);
            this._paragraphVMs.Add(this.EstimateDueDateByEFW);
            this.IsShowHeader = false;
        }

        /// <summary>
        /// The base handler runs first. Then every node's Updated is subscribed while active, and
        /// all of them are unsubscribed when deactivated.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (this.IsActive)
            {
                foreach (var fetusOBInfoNode in this._fetalAvgUsObInfos)
                {
                    fetusOBInfoNode.Updated += this.OnFetalAvaOBInfoValueChanged;
                }
            }
            else
            {
                foreach (var fetusOBInfoNode in this._fetalAvgUsObInfos)
                {
                    fetusOBInfoNode.Updated -= this.OnFetalAvaOBInfoValueChanged;
                }
            }
        }

        private void OnFetalAvaOBInfoValueChanged(object sender, EventArgs e)
        {
            this.OnUpdate();
        }

        /// <summary>
        /// Returns at once while paused through LockOnUpdate. Otherwise it averages each node's GA
        /// in days and its EFW converted to grams, skipping values that fail the validity checks or
        /// the conversion. Example: GA values of 140 and 154 days average to 147. EFW values of 300
        /// g and 0.35 kg become 300 and 350 g, which average to 325 g, shown in the first valid
        /// node's output unit.
        /// </summary>
        private void OnUpdate()
        {
            if (_updateBreaker.Paused)
                return;
            var gaCollection = new List<float>();
            var efwCollection = new List<float>();
            Unit? efwUnit = null;
            foreach (var node in this._fetalAvgUsObInfos)
            {
                if (PatientUtilities.IsValidGA(node.GAInDays))
                    gaCollection.Add(node.GAInDays);
                float efw;
                var convertResult = node.EFW.Value.TryConvertUnit(node.EFW.Unit, Unit.g, out efw);
                if (convertResult && PatientUtilities.IsValidEFW(efw))
                {
                    if (!efwUnit.HasValue)
                        // EFW的单位显示都是用第一个测量结果的单位
                        efwUnit = node.EFW.OutputUnit;

                    efwCollection.Add(efw);
                }
            }

            // With no valid GA, PatientUtilities.InvalidGA is passed on, and the paragraph is
            // hidden through isGAValid.
            var gaAverage = gaCollection.Count > 0 ? gaCollection.Average() : PatientUtilities.InvalidGA;
            var isGAValid = PatientUtilities.IsValidGA(gaAverage);
            this.GestationalAge.UpdateValue(gaAverage, Unit.day, MeasureSettingVM.Instance.GAUnit);
            this.GestationalAge.IsVisible = isGAValid;

            //update EDD
            var service = ServiceManager.Instance.GetService<IMeasureService>();
            //因为产品可能会关掉设置开关,所以实时更新设置属性
            bool addOneWeekForEDD = service.Settings.AddOneWeekForEDD;
            // EDD is computed from the parent's exam date and the averaged GA, even when that
            // average is invalid. A null result is stored as DateTime.MinValue, and
            // IsValidDateTime decides visibility.
            var addedEdd = PatientUtilities.CalculateEDD(_parent.ExamDateTime, gaAverage, addOneWeekForEDD);
            //ParagraphVM<DateTime>无法作用在XAML中的数据绑定，经过参考PatientTotalInfoViewModel中value绑定处理
            this.EstimateDueDate.Value = addedEdd != null ? addedEdd.GetValueOrDefault() : DateTime.MinValue;
            this.EstimateDueDate.IsVisible = PatientUtilities.IsValidDateTime(addedEdd);

            // With no qualifying weight the average is NaN, and isEFWValid then decides both the
            // weight branch and the weight paragraph's visibility.
            float efwAverage = efwCollection.Count > 0 ? efwCollection.Average() : float.NaN;
            var isEFWValid = PatientUtilities.IsValidEFW(efwAverage);
            FloatValue efwGestationalAge = null;
            var eddByEFW = DateTime.MinValue;
            var strPercentile = string.Empty;
            // The weight-based GA, due date and percentile are computed only with a valid average
            // and a selected method. Otherwise they keep null, DateTime.MinValue and an empty
            // string.
            if (isEFWValid && this.SelectedEFWMethod != null)
            {
                var efw = new FloatValue("EFW") { Value = efwAverage, Unit = Unit.g };
                // The growth index is built from the averaged weight in grams, the selected
                // method's author name, the parent's exam date and the parent's LMP-based
                // gestational age.
                var fetalEFW = new FetalGrowthIndex(OBTableCategory.EFW, efw, "EFW", this.SelectedEFWMethod.AuthorName, this.SelectedEFWMethod.AuthorName, this._parent.ExamDateTime, this._parent._gestationalAgeByLMP);
                //更新GA UI界面
                efwGestationalAge = new FloatValue("GA") { Value = fetalEFW.GrowthAge.Days, Unit = Unit.day };
                eddByEFW = fetalEFW.EstimateDueDate != null ? fetalEFW.EstimateDueDate.GetValueOrDefault() : DateTime.MinValue;
                // A percentile tag is appended only when its status is not Normal, and the string
                // keeps a literal {0} ahead of the bracketed percentile.
                if (fetalEFW.Percentile.Status != GrowthIndexValueStatus.Normal)
                    strPercentile = "{0}" + string.Format("  [{0}]", fetalEFW.Percentile);
            }
            // The gram average is shown in the first valid node's output unit, falling back to
            // grams when no weight qualified.
            this.EFW.UpdateValue(efwAverage, Unit.g, efwUnit ?? Unit.g, true, 2, false, strPercentile);
            this.EFW.IsVisible = isEFWValid;

            if (efwGestationalAge != null && PatientUtilities.IsValidGA(efwGestationalAge.Value))
            {
                this.GestationalAgeByEFW.UpdateValue(efwGestationalAge.Value, efwGestationalAge.Unit, MeasureSettingVM.Instance.GAUnit);
                this.GestationalAgeByEFW.IsVisible = true;
            }
            else
            {
                // Without a valid weight-based GA, the paragraph is given NaN in the configured GA
                // unit and hidden.
                this.GestationalAgeByEFW.UpdateValue(float.NaN, MeasureSettingVM.Instance.GAUnit, MeasureSettingVM.Instance.GAUnit, true, 2, false);
                this.GestationalAgeByEFW.IsVisible = false;
            }

            this.EstimateDueDateByEFW.Value = eddByEFW;
            this.EstimateDueDateByEFW.IsVisible = PatientUtilities.IsValidDateTime(eddByEFW);

            // The node counts as empty when none of its nodes reports valid averaged values.
            IsEmpty = !_fetalAvgUsObInfos.Any(x => x.HasValideAvgValues);
            // When the ApplicableSceneMode resource is 1, the node is marked empty and every
            // paragraph except plain GA is hidden, whatever values were just computed.
            if (ResourceManager.GetValue("Product-GeneralSpecification", "ApplicableSceneMode", 0) == 1)
            {
                IsEmpty = true;
                EstimateDueDate.IsVisible = false;
                EFW.IsVisible = false;
                GestationalAgeByEFW.IsVisible = false;
                EstimateDueDateByEFW.IsVisible = false;
            }
        }

        readonly ProcessingBreaker _updateBreaker;
        
        /// <summary>
        /// While the pause returned here is in effect, OnUpdate returns immediately. The breaker
        /// wraps OnUpdate from construction.
        /// </summary>
        internal IDisposable LockOnUpdate()
        {
            return _updateBreaker.PauseProcessing();
        }

        protected override void OnIsEditingChanged()
        {
        }
    }
}
