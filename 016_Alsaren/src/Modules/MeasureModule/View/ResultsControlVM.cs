/*
 * Builds the bindable content of the result window: the fetus measurement result tree, the
 * auto-measure values, the flow velocity profile lines, a depth read-out and the font size. Each
 * list follows change events from the measure service, the auto-measure provider or the flow
 * velocity profile, and the constructor primes each one by calling its handler with the current
 * data presented as additions. Visibility uses the same rule as the window, combining the
 * service's visibility flag, the ShowResultWindow setting and the auto-measure state. The depth
 * handler is attached only while the current measure item is of type Depth.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.View.Results;
using Alsaren.Services.SystemServices;
namespace Alsaren.Modules.MeasureModule.View
{
    public class ResultsControlVM: ViewModel
    {
        private readonly IMeasureService _measureService;
        private readonly IAutoMeasureProvider _autoMeasureProvider;
        private readonly ISystemSettingManager _systemSettingManager;

        private double _fontSize;
        /// <summary>
        /// Read from the FontSize setting; OnFontSizeChanged falls back to 18 when it is null or
        /// not a number.
        /// </summary>
        private readonly StringParameter _fontSizeParameter;
        private BoolParameter _showResultWindowParam;

        private bool _isShowMeasureResult;
        private bool _isAutoMeasureEnabled;

        private bool _depthAvailable;
        public bool DepthAvailable
        {
            get { return _depthAvailable; }
            private set
            {
                if (_depthAvailable == value) return;
                _depthAvailable = value;
                RaisePropertyChanged(() => DepthAvailable);
            }
        }

        private string _depthInfo;
        public string DepthInfo
        {
            get { return _depthInfo; }
            private set
            {
                if (_depthInfo == value) return;
                _depthInfo = value;
                RaisePropertyChanged(() => DepthInfo);
            }
        }

        public ObservableCollection<FetusNodeVM> ResultsInFetus { get; private set; }
        public ObservableCollection<ValueNodeVM> AutoMeasureResults { get; private set; }

        /// <summary>
        /// Backing list for the public read-only wrapper; only this class adds or removes profile
        /// lines, and the view sees the changes through the wrapper.
        /// </summary>
        private readonly ObservableCollection<ProfileLineVM> _flowVelocityProfile;

        public ReadOnlyObservableCollection<ProfileLineVM> FlowVelocityProfile { get; private set; }

        /// <summary>
        /// Set once in the constructor from the profile's velocity unit; nothing here updates it
        /// later.
        /// </summary>
        public string FlowVelocityProfileUnit { get; private set; }

        public double FontSize
        {
            get { return _fontSize; }
            private set
            {
                if (_fontSize == value) return;
                _fontSize = value;
                RaisePropertyChanged(() => FontSize);
            }
        }

        public bool IsShowMeasureResult
        {
            get { return _isShowMeasureResult; }
            private set
            {
                if (_isShowMeasureResult == value) return;
                _isShowMeasureResult = value;
                RaisePropertyChanged(() => IsShowMeasureResult);
            }
        }

        public bool IsAutoMeasureEnabled
        {
            get { return _isAutoMeasureEnabled; }
            private set
            {
                if (_isAutoMeasureEnabled == value) return;
                _isAutoMeasureEnabled = value;
                RaisePropertyChanged(() => IsAutoMeasureEnabled);
            }
        }

        public ResultsControlVM(IMeasureService measureService)
        {
            ResultsInFetus = new ObservableCollection<FetusNodeVM>();
            AutoMeasureResults = new ObservableCollection<ValueNodeVM>();

            _measureService = measureService;
            _autoMeasureProvider = _measureService.AutoMeasureProvider;

            _measureService.StateChanged += OnMeasureStateChanged;
            _measureService.CurrentItemChanged += OnCurrentItemChanged;
            _measureService.ResultsChanged += OnMeasuredResultsChanged;

            if (_autoMeasureProvider != null)
            {
                _autoMeasureProvider.IsEnabledChanged += OnMeasureStateChanged;
                _autoMeasureProvider.ResultsChanged += OnAtuoMeasureResultsChanged;
            }

            // Initialize Source
            OnMeasureStateChanged(_measureService, EventArgs.Empty);
            // Primes the fetus result tree by presenting every current result as added, with no
            // removed items.
            OnMeasuredResultsChanged(_measureService, new CollectionChangedArgs<FetusNode>(null, new List<FetusNode>(_measureService.Results)));
            if (_autoMeasureProvider != null)
            {
                // Replays each existing auto-measure result as an Add; the list is still empty at
                // this point, so each one becomes a new node.
                OnAtuoMeasureResultsChanged(this, new DictionaryChangedArgs<string, FloatValue>(ValueChangedAction.Add, _autoMeasureProvider.Results.ToArray()));
            }
            
            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (_systemSettingManager != null)
            {
                _fontSizeParameter = _systemSettingManager.Parameters.TryGetItem("FontSize") as StringParameter;
                if (_fontSizeParameter != null)
                {
                    _fontSizeParameter.ValueChanged += OnFontSizeChanged;
                }
                // Looked up after the initial state refresh, so the visibility computed earlier in
                // the constructor did not include this setting; it takes effect on the next state,
                // setting or visibility event.
                _showResultWindowParam = _systemSettingManager.Parameters.TryGetItem("ShowResultWindow") as BoolParameter;
                if (_showResultWindowParam != null)
                {
                    _showResultWindowParam.ValueChanged += OnShowResultWindowChanged;
                }
            }
            // Called even when the parameter is null so FontSize always starts with a value, 18 by
            // default.
            OnFontSizeChanged(_fontSizeParameter, EventArgs.Empty);

            // The profile list is created only here, so the profile handler must not run before
            // this point.
            _flowVelocityProfile = new ObservableCollection<ProfileLineVM>();
            FlowVelocityProfile = new ReadOnlyObservableCollection<ProfileLineVM>(_flowVelocityProfile);

            measureService.FlowVelocityProfile.ProfileLinesChanged += FlowVelocityProfileOnProfileLinesChanged;
            FlowVelocityProfileUnit = measureService.FlowVelocityProfile.VelocityUnit.GetDescription();
            // Primes the profile list with all current lines as additions.
            FlowVelocityProfileOnProfileLinesChanged(null, new CollectionChangedArgs<FlowVelocityProfile.ProfileLine>(null, measureService.FlowVelocityProfile.ProfileLines.ToList()));
            
            _measureService.VisibilityChanged += MeasureServiceOnVisibilityChanged;
        }

        private void MeasureServiceOnVisibilityChanged(object sender, EventArgs eventArgs)
        {
            UpdateResultWindowVisibility();
        }

        /// <summary>
        /// Each removed line is matched by HostFeature, and only the first matching entry is
        /// disposed and removed before the search for that line stops. Reading through the
        /// read-only wrapper while removing from the backing list works because the wrapper
        /// reflects the same list and indices. Added lines are appended in the order given.
        /// </summary>
        private void FlowVelocityProfileOnProfileLinesChanged(object sender, CollectionChangedArgs<FlowVelocityProfile.ProfileLine> e)
        {
            foreach (var item in e.RemovedItems)
            {
                for (int i = 0; i < FlowVelocityProfile.Count; i++)
                {
                    if (FlowVelocityProfile[i].Line.HostFeature == item.HostFeature)
                    {
                        FlowVelocityProfile[i].Dispose();
                        _flowVelocityProfile.RemoveAt(i);
                        break;
                    }
                }
            }

            foreach (var item in e.AddedItems)
            {
                _flowVelocityProfile.Add(new ProfileLineVM(item));
            }
        }

        /// <summary>
        /// Depth is available only when the whole chain from working application to current item
        /// exists and the item's base type is Depth; any null link counts as no depth.
        /// </summary>
        private void OnCurrentItemChanged(object sender, EventArgs e)
        {
            var isDepth = false;
            if (_measureService.WorkingApplication != null && _measureService.WorkingApplication.CurrentMode != null && 
                _measureService.WorkingApplication.CurrentMode.CurrentFolder != null && 
                _measureService.WorkingApplication.CurrentMode.CurrentFolder.CurrentItem != null)
            {
                isDepth = _measureService.WorkingApplication.CurrentMode.CurrentFolder.CurrentItem.BaseType == MeasureTypes.Depth;
            }

            DepthAvailable = isDepth;
            if (DepthAvailable)
            {
                // Unsubscribing before subscribing keeps at most one attachment when this runs
                // repeatedly for a depth item; the direct call then fills DepthInfo without
                // waiting for the next event.
                _measureService.DepthChanged -= MeasureServiceOnDepthChanged;
                _measureService.DepthChanged += MeasureServiceOnDepthChanged;
                MeasureServiceOnDepthChanged(_measureService, EventArgs.Empty);
            }
            else
            {
                // Detaching stops depth updates for non-depth items, and clearing the text removes
                // a stale value.
                _measureService.DepthChanged -= MeasureServiceOnDepthChanged;
                DepthInfo = string.Empty;
            }
        }

        private void MeasureServiceOnDepthChanged(object sender, EventArgs eventArgs)
        {
            // The #.00 format keeps two decimals but drops a leading zero, so a depth of 0.5 shows
            // as Depth: .50 followed by the unit, and 3.456 shows as 3.46.
            DepthInfo = _measureService.Depth != null
                ? string.Format("Depth: {0:#.00} {1}", _measureService.Depth.Value, _measureService.Depth.Unit)
                : string.Empty;
        }

        /// <summary>
        /// Nodes are matched by name. Remove detaches the node and clears its value; Add creates a
        /// node and throws InvalidOperationException if one with that name already exists; Modify
        /// updates the value and is ignored for unknown names.
        /// </summary>
        private void OnAtuoMeasureResultsChanged(object sender, DictionaryChangedArgs<string, FloatValue> e)
        {
            foreach (var modifiedItem in e.ModifiedItems)
            {
                var node = AutoMeasureResults.FirstOrDefault(x => string.Equals(x.Name, modifiedItem.Name));

                if (modifiedItem.Action == ValueChangedAction.Remove)
                {
                    if (node != null)
                    {
                        AutoMeasureResults.Remove(node);
                        node.MeasuredValue = null;
                    }
                }
                else if (modifiedItem.Action == ValueChangedAction.Add)
                {
                    if (node == null)
                    {
                        node = new ValueNodeVM(modifiedItem.Name, 0, modifiedItem.NewValue);
                        AutoMeasureResults.Add(node);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
                else if (modifiedItem.Action == ValueChangedAction.Modify)
                {
                    if (node != null)
                    {
                        node.MeasuredValue = modifiedItem.NewValue;
                    }
                }
            }
        }

        private void OnFontSizeChanged(object sender, EventArgs e)
        {
            double size;
            // double.TryParse uses the current culture; a value of 20 gives 20, while a missing
            // parameter or a non-numeric value such as large gives the default 18.
            if (_fontSizeParameter != null && double.TryParse(_fontSizeParameter.Value, out size))
            {
                FontSize = size;
            }
            else
            {
                FontSize = 18;
            }
        }

        private void OnShowResultWindowChanged(object sender, EventArgs e)
        {
            UpdateResultWindowVisibility();
        }

        private void OnMeasureStateChanged(object sender, EventArgs e)
        {
            IsShowMeasureResult = _measureService.IsShowResults;
            // Same rule as the window: auto-measure results count only while regular results are
            // not shown and the provider exists and is enabled.
            IsAutoMeasureEnabled = !IsShowMeasureResult && (_autoMeasureProvider != null && _autoMeasureProvider.IsEnabled);

            UpdateResultWindowVisibility();
        }

        private void UpdateResultWindowVisibility()
        {
            // Precedence puts || last: visible if auto-measure is enabled, otherwise only when the
            // service reports visible, ShowResultWindow exists and is true, and results are shown.
            IsVisible = _measureService.IsMeasureResultVisible && _showResultWindowParam != null && _showResultWindowParam.Value && IsShowMeasureResult || IsAutoMeasureEnabled;
        }

        private void OnMeasuredResultsChanged(object sender, CollectionChangedArgs<FetusNode> e)
        {
            // Syncs the fetus view models with the change arguments, matching each view model to
            // its FetusNode and creating a new FetusNodeVM for each node that has none.
            ItemVMFactory.SyncCollection(ResultsInFetus, vm => vm.FetusNode, item => new FetusNodeVM(item), e, true);
        }
    }
}
