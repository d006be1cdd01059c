/*
 * Presents one fetus's BPS scoring as a view model over a FetalBPSInfoNode. The constructor picks
 * the scoring method from the obstetric data provider by the model's MethodId, or takes the
 * provider's first method if that id is not found. It then builds one FetalBPSItemVm per method
 * parameter, and each item lists its selectable points and preselects the one stored in the model.
 * Choosing a point calls the parent's Update, which scores the chosen points, writes the method
 * name, points and result back to the model, refreshes each item's IsWorking and fires the owner's
 * callback. The working flag is toggled through WorkingCommand and copied into the model on every
 * change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    #region FetalBPSInfoNodeVm

    public class FetalBPSInfoNodeVm
        : WSNodeVMBase, INamedObject<Int32>
    {
        #region Constructors

        /// <summary>
        /// fetalIndex drives both Description and Name; the callback is invoked after every Update
        /// and on each change of IsEmpty or IsWorking.
        /// </summary>
        public FetalBPSInfoNodeVm(int fetalIndex, FetalBPSInfoNode fetalBpsInfo, Action onBPSIsWorkingChangedCallBack)
        {
            _fetalIndex = fetalIndex;
            _fetalBpsInfo = fetalBpsInfo;
            _onBpsIsWorkingChangedCallBack = onBPSIsWorkingChangedCallBack;

            #region Description

            Description = FetusNode.ParseFetusDescription(_fetalIndex, true, true);

            #endregion Description

            #region Setup Points

            var items = new ObservableCollection<FetalBPSItemVm>();
            _obDataProvider = ServiceManager.Instance.GetService<IMeasureService>().ObstetricDataProvider;
            // A missing or unknown method id falls back to the provider's first method; with no
            // methods at all, the node is hidden, stays empty and gets no items.
            _bpsMethod = _obDataProvider.BPSMethods.TryGetItem(_fetalBpsInfo.MethodId);
            if (_bpsMethod == null)
            {
                _bpsMethod = _obDataProvider.BPSMethods.FirstOrDefault();
            }
            if (_bpsMethod != null)
            {
                foreach (var fetalBpsItem in _bpsMethod.Parameters)
                {
                    // Each parameter is matched to the stored model parameter by ItemName; when
                    // none matches, null is passed and the item starts with no point and IsValid
                    // false.
                    items.Add(new FetalBPSItemVm(fetalBpsItem, _fetalBpsInfo.Parameters.FirstOrDefault(x => x.ItemName == fetalBpsItem.Name), this));
                }
                IsEmpty = false;
            }
            else
            {
                IsVisible = false;
                IsEmpty = true;
            }
            Items = items.AsReadOnly();

            #endregion Setup Points

            #region WorkingCommand
            IsShowHeader = true;
            // Assigning the stored flag runs OnIsWoringChanged only when it differs from the base
            // default false; that handler writes the same value back to the model and fires the
            // callback.
            IsWorking = _fetalBpsInfo.IsWorking;
            WorkingCommand = new ToggleCommand("IsWorking", OnWorkingCommandExecuted, null, "IsWorking") { IsChecked = IsWorking };

            #endregion WorkingCommand

            // The first Update scores the preselected points and passes the result to the model,
            // so a freshly built node reflects the saved choices.
            Update();
        }

        /// <summary>
        /// IsWorking is flipped first, so OnIsWoringChanged copies the new flag into the model
        /// before Update recomputes the result and the item states.
        /// </summary>
        private void OnWorkingCommandExecuted(object obj)
        {
            IsWorking = !IsWorking;
            Update();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Called by the constructor, the working toggle and every item whose point changes. Only
        /// items with a chosen point contribute: with six parameters and four chosen, FindResult
        /// receives four points. Items are refreshed after the model update because each item's
        /// IsWorking reads the parent's IsValid, which reads the model's Result.
        /// </summary>
        internal void Update()
        {
            if (_bpsMethod != null)
            {
                var pts = new List<IFetalBPSPoint>();
                foreach (var fetalBpsItemVm in Items)
                {
                    if (fetalBpsItemVm.IsValid)
                    {
                        pts.Add(fetalBpsItemVm.Point.Point);
                    }
                }
                #region Result

                var result = _bpsMethod.FindResult(pts);

                #endregion Result

                _fetalBpsInfo.Update(_bpsMethod.Name, pts, result);
                foreach (var fetalBpsItemVm in Items)
                {
                    fetalBpsItemVm.UpdateIsWorking();
                }
            }
            // The callback and the Result and IsValid notifications run even without a method, and
            // IsValid is then false because the node is empty.
            if (_onBpsIsWorkingChangedCallBack != null)
            {
                _onBpsIsWorkingChangedCallBack();
            }
            RaisePropertyChanged(() => Result);
            RaisePropertyChanged(() => IsValid);
        }
        protected override void OnIsEmptyChanged()
        {
            base.OnIsEmptyChanged();
            if (_onBpsIsWorkingChangedCallBack != null)
            {
                _onBpsIsWorkingChangedCallBack();
            }
            RaisePropertyChanged(() => IsValid);
        }

        protected override void OnIsWoringChanged()
        {
            base.OnIsWoringChanged();
            // Keeps the model's IsWorking in step with this view model, both for the toggle
            // command and for the constructor's initial assignment.
            _fetalBpsInfo.IsWorking = IsWorking;
            if (_onBpsIsWorkingChangedCallBack != null)
            {
                _onBpsIsWorkingChangedCallBack();
            }
            RaisePropertyChanged(() => IsValid);
        }

        protected override void OnIsEditingChanged()
        {

        }

        #endregion Methods

        #region Properties
        private readonly int _fetalIndex;

        private readonly FetalBPSInfoNode _fetalBpsInfo;
        private readonly Action _onBpsIsWorkingChangedCallBack;
        private readonly IObstetricDataProvider _obDataProvider;
        private readonly IFetalBPSMethod _bpsMethod;

        /// <summary>
        /// Name is the fetal index, which satisfies INamedObject&lt;Int32&gt;.
        /// </summary>
        public Int32 Name { get { return _fetalIndex; } }

        public ReadOnlyObservableCollection<FetalBPSItemVm> Items { get; private set; }

        public IFetalBPSResult Result { get { return _fetalBpsInfo.Result; } }

        public ToggleCommand WorkingCommand { get; private set; }

        public bool IsValid
        {
            get
            {
                // For example, a working node whose items all have no chosen point is not valid,
                // and neither is one whose method returned a null result.
                return IsWorking && !IsEmpty && Items.Any(x => x.IsValid) && Result != null;
            }
        }
        #endregion Properties

    }

    #endregion FetalBPSInfoNodeVm

    #region FetalBPSItemVm

    /// <summary>
    /// FetalBPSItemVm
    /// </summary>
    public class FetalBPSItemVm : WSNodeVMBase, INamedObject<string>
    {
        #region Methods

        /// <summary>
        /// point is the model's stored choice for this parameter, or null; it is matched with
        /// Equals against the point objects of the parameter.
        /// </summary>
        public FetalBPSItemVm(IFetalBPSItem item, IFetalBPSPoint point, FetalBPSInfoNodeVm parent)
        {
            _item = item;
            _parent = parent;
            Description = _item.Name;

            #region Setup Value Items

            var pts = new ObservableCollection<FetalBPSPointVm>();
            foreach (var fetalBpsPoint in item.Points)
            {
                pts.Add(new FetalBPSPointVm(fetalBpsPoint));
            }
            Points = pts.AsReadOnly();
            // The field is set instead of the Point property, which skips OnPointChanged, so the
            // parent's Update is not called while the parent is still building Items.
            _point = pts.FirstOrDefault(x => x != null &&
                                        Equals(x.Point, point));

            #endregion Setup Value Items

            IsEmpty = false;
            IsValid = Point != null;
        }

        /// <summary>
        /// IsValid is refreshed before the parent recomputes, because the parent's Update collects
        /// only items whose IsValid is true.
        /// </summary>
        private void OnPointChanged()
        {
            IsValid = Point != null;
            _parent.Update();
        }

        internal void UpdateIsWorking()
        {
            // An item counts as working only when it has a chosen point and the whole node is
            // valid, so clearing the node's working flag marks every item as not working on the
            // next Update.
            IsWorking = IsValid && _parent.IsValid;
        }
        #endregion Methods

        #region Properties

        private readonly IFetalBPSItem _item;
        private readonly FetalBPSInfoNodeVm _parent;
        private FetalBPSPointVm _point;

        public string Name { get { return _item.Name; } }
        public bool IsValid { get; private set; }
        public ReadOnlyObservableCollection<FetalBPSPointVm> Points { get; private set; }

        public FetalBPSPointVm Point
        {
            get { return _point; }
            set
            {
                // Reselecting the current point does nothing, so no recomputation runs.
                if (_point != value)
                {
                    _point = value;
                    RaisePropertyChanged(() => Point);
                    OnPointChanged();
                }
            }
        }
        #endregion Properties

        protected override void OnIsEditingChanged()
        {
        }
    }

    #endregion FetalBPSItemVm

    #region FetalBPSPointVm

    /// <summary>
    /// FetalBPSPointVm
    /// </summary>
    public class FetalBPSPointVm : Infrastructure.ViewModels.ViewModel
    {
        #region Constructors

        public FetalBPSPointVm(IFetalBPSPoint fetalBpsPoint)
        {
            _fetalBpsPoint = fetalBpsPoint;
            Description = fetalBpsPoint.Description;
            // Value is the point's number as invariant-culture text, e.g. 2 becomes "2"; any
            // negative number is shown as an empty string instead.
            Value = _fetalBpsPoint.Point.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (_fetalBpsPoint.Point < 0)
            {
                Value = string.Empty;
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns Description, so the point shows its description wherever it is rendered through
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
        #endregion Methods

        #region Properties

        private readonly IFetalBPSPoint _fetalBpsPoint;

        public IFetalBPSPoint Point { get { return _fetalBpsPoint; } }

        public string Value { get; private set; }
        #endregion Properties
    }

    #endregion FetalBPSPointVm
}
