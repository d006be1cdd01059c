using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Alsaren.Controls.Layouts;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.TouchPanelModule.ModeViewModels
{
    public abstract class ModeViewModelBase : ActivableViewModel, IPanel, ISubPanelContainer
    {
        IModeMeta _modeMeta = null;
        PanelViewModeEnum _normalView;
        IMode _mode = null;

        /// <summary>
        /// Get the SubPanels of the mode.
        /// </summary>
        protected NamedList<ISubPanel> SubPanels { get;private set;}

        INamedList<ISubPanel> ISubPanelContainer.SubPanels { get { return SubPanels; } }

        /// <summary>
        /// Get the bottom keys of the mode.
        /// </summary>
        public ObservableCollection<NamedViewModelBase> BottomKeys { get; private set; }

        /// <summary>
        /// Raised when this mode is changed.
        /// </summary>
        public event EventHandler ModeChanged;

        /// <summary>
        /// Triggers the ModeChanged event.
        /// </summary>
        protected virtual void OnModeChanged()
        {
            var handle = ModeChanged;
            if (handle != null) 
                handle(this, EventArgs.Empty);
        }

        /// <summary>
        /// Get/set the Mode of the panel.
        /// </summary>
        public IMode Mode
        {
            get { return _mode; }
            private set
            {
                if (_mode != value)
                {
                    // Handlers are detached before OnUninitialized, so the old mode can no longer
                    // push changes while its adapters are being released.
                    if (_mode != null)
                    {
                        _mode.MetaChanged -= OnModeMetaChanged;
                        _mode.VisibleChanged -= OnModeVisibleChanged;
                        _mode.ActiveChanged -= OnModeActiveChanged;

                        OnUninitialized(_mode);
                    }

                    _mode = value;
                    if (_mode != null)
                    {
                        _mode.MetaChanged += OnModeMetaChanged;
                        _mode.VisibleChanged += OnModeVisibleChanged;
                        _mode.ActiveChanged += OnModeActiveChanged;

                        // Replays the three handlers so the tab takes the new mode's meta,
                        // visibility and active state at once. Meta must come first, because
                        // InitializeParameters below reads ModeMeta.UiParamMetas.
                        OnModeMetaChanged(null, null);
                        OnModeVisibleChanged(null, null);
                        OnModeActiveChanged(null, null);

                        // Runs after the replay so parameters are bound against the new ModeMeta.
                        // This needs InitializeViewModels to have been called first; if Paras is
                        // still null, the foreach throws.
                        InitializeParameters();

                        OnInitialized();
                    }
                    else
                    {
                        // Clearing ModeMeta also empties Description. ResetParameters then
                        // disables every control without unbinding adapters, because
                        // OnUninitialized already did that.
                        ModeMeta = null;
                        ResetParameters();
                    }

                    OnModeChanged();
                }

                // This check is outside the change test, so assigning null again still resets the
                // tab.
                if (_mode == null)
                {
                    ResetModeTab();
                }
            }
        }

        /// <summary>
        /// Reset the state of Mode tab of this view model when this view model detach a mode.
        /// </summary>
        protected virtual void ResetModeTab()
        {
            // Used when no mode is attached: the tab is disabled, inactive and hidden.
            IsEnabled = false;
            IsActive = false;
            IsVisible = false;
        }

        /// <summary>
        /// Triggered when current mode changes.
        /// </summary>
        /// <param name="oldMode">Last mode.</param>
        protected virtual void OnUninitialized(IMode oldMode)
        {
            UnInitializeParameters();
        }

        /// <summary>
        /// Get the ModeMeta of the panel.
        /// </summary>
        protected IModeMeta ModeMeta
        {
            get { return _modeMeta; }
            private set
            {
                // Reference comparison, so assigning the same meta again does not re-subscribe or
                // log.
                if (_modeMeta != value)
                {
                    // Only the concrete ModeMeta exposes DisplayNameChanged. Other IModeMeta
                    // implementations give a name once and are not followed after that.
                    var oldModeMeta = _modeMeta as ModeMeta;
                    if (oldModeMeta != null)
                    {
                        oldModeMeta.DisplayNameChanged -= OnMetaDisplayNameChanged;
                    }

                    _modeMeta = value;
                    if (_modeMeta != null)
                    {
                        // The previous Description is captured for the log line before it is
                        // overwritten.
                        var oldName = Description;
                        this.Description = ModeMeta.DisplayName;

                        var modeMeta = _modeMeta as ModeMeta;
                        if (modeMeta != null)
                        {
                            modeMeta.DisplayNameChanged += OnMetaDisplayNameChanged;
                        }

                        Logger.WriteLineInfo("ModeMeta of view model changed. Mode:{0} meta:{1}. Old mode:{2}",
                        Description, ModeMeta.Name, oldName);
                    }
                    else
                    {
                        this.Description = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Triggered when display name of ModeMeta changed.
        /// </summary>
        /// <param name="sender"><see cref="ModeMeta"/>.</param>
        /// <param name="e">Data.</param>
        void OnMetaDisplayNameChanged(object sender, EventArgs e)
        {
            // This runs only while subscribed, which happens only when ModeMeta is not null.
            this.Description = ModeMeta.DisplayName;
        }

        /// <summary>
        /// Get the view models of parameters.
        /// </summary>
        public INamedList<NamedViewModelBase> Paras { get; private set; }

        /// <summary>
        /// Get the root view model of current panel.
        /// </summary>
        public ModesContainer Parent { get; private set; }

        /// <summary>
        /// Get the name of panel.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Get/Protected set the live view mode.
        /// </summary>
        public PanelViewModeEnum LiveView { get; protected set; }

        /// <summary>
        /// Get/set the normal view mode.
        /// </summary>
        public PanelViewModeEnum NormalView
        {
            get { return _normalView; }
            set
            {
                // Raises PanelStateChanged before PropertyChanged, so panel listeners see the new
                // view first.
                if (_normalView != value)
                {
                    _normalView = value;
                    UpdateBottomKeys();
                    OnPanelStateChanged();
                    RaisePropertyChanged(() => NormalView);
                }
            }
        }

        /// <summary>
        /// Get/set the state of view model.
        /// </summary>
        public BaseState State
        {
            get { return _state; }
            set
            {
                // No equality check, so every assignment raises PropertyChanged.
                _state = value;
                RaisePropertyChanged(() => State);
            }
        }

        BaseState _state;


        /// <summary>
        /// Get whether show bottom keys.
        /// </summary>
        public bool IsShowBottomKeys
        { get { return _isShowBottomKeys; }
            protected set
            {
                if (_isShowBottomKeys != value)
                {
                    _isShowBottomKeys = value;
                    RaisePropertyChanged(() => IsShowBottomKeys);
                }
            }
        }

        bool _isShowBottomKeys;

        /// <summary>
        /// Services are resolved when the field initializers run, before the constructor body, so
        /// ServiceManager must already have them registered.
        /// </summary>
        readonly IProbeManager _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
        readonly ISystemSettingManager _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();

        protected ModeViewModelBase(ModesContainer rootViewModel, string name)
        {
            // Live view starts as Two, the same view OnModeVisibleChanged picks for a visible,
            // unfrozen mode.
            LiveView = PanelViewModeEnum.Two;
            Name = name;
            Parent = rootViewModel;
            BottomKeys = new ObservableCollection<NamedViewModelBase>();
            IsVisible = false;

            // Sub panels are created empty here. Subclasses fill them.
            SubPanels = new NamedList<ISubPanel>(null, 4);
            IsShowBottomKeys = false;
        }

        /// <summary>
        /// Initialize view models of the panel.
        /// </summary>
        public void InitializeViewModels()
        {
            // PreLoadParameters is abstract and supplies the control list. It is called here, not
            // in the constructor, so subclass state is ready when it runs.
            Paras = new NamedList<NamedViewModelBase>(PreLoadParameters(), null);
            OnParametersLoaded();
        }

        protected virtual void OnParametersLoaded()
        {
        }

        /// <summary>
        /// Initialize a mode to a tab.
        /// </summary>
        /// <param name="mode">Mode to initialize.</param>
        public virtual void Initialize(IMode mode)
        {
            // A subclass can refuse a mode. In that case Mode is left unchanged and the caller
            // gets InvalidOperationException.
            if (!OnInitializing(mode))
            {
                Logger.WriteLineError("Cant't initialize ModeViewMode by mode:{0}", mode);
                throw new InvalidOperationException(string.Format("Cant't initialize ModeViewMode by mode:{0}", mode));
            }
            // Passing the mode that is already attached does nothing here, because the Mode setter
            // compares references.
            Mode = mode;
        }

        /// <summary>
        /// Update enabled state of bottom keys.
        /// </summary>
        public virtual void UpdateBottomKeys()
        { }

        /// <summary>
        /// Update state of control like view mode, status ...
        /// </summary>
        public virtual void UpdateControlState()
        { }

        /// <summary>
        /// Initialize view models before loading parameters.
        /// </summary>
        /// <returns>View model list for parameters.</returns>
        protected abstract IList<NamedViewModelBase> PreLoadParameters();

        /// <summary>
        /// Triggered when view model is initialized.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// Triggered when view model is initializing.
        /// </summary>
        /// <param name="mode">Mode to initialize.</param>
        /// <returns>True if the initialization is successful.</returns>
        protected virtual bool OnInitializing(IMode mode)
        {
            return true;
        }

        /// <summary>
        /// Initialize parameters.
        /// </summary>
        private void InitializeParameters()
        {
            foreach (var p in Paras)
            {
                try
                {
                    // Customized controls have no mode parameter behind them, so they are always
                    // enabled and never get an adapter.
                    if (p.IsCustomized)
                    {
                        p.IsEnabled = true;
                        continue;
                    }

                    // A control whose name the mode's UI metas do not list is disabled for this
                    // mode.
                    var paramMeta = ModeMeta.UiParamMetas.TryGetItem(p.Name);
                    if (paramMeta == null)
                    {
                        p.IsEnabled = false;
                        continue;
                    }

                    var paramId = paramMeta.ParamId;
                    var parameter = Mode.Parameters.TryGetItem(VName.ToEnum(paramId));
                    // An adapter is only created once and is kept across later modes. The
                    // parameter type found the first time decides the adapter kind. If the
                    // parameter is missing or of another type, Adapter stays null.
                    if (p.Adapter == null)
                    {
                        if (parameter is FloatParameter)
                        {
                            p.Adapter = new FloatParameterAdapter(RecordParams.ModeIndex);
                        }
                        else if (parameter is StringParameter)
                        {
                            p.Adapter = new StringParameterAdapter(RecordParams.ModeIndex);
                        }
                        else if (parameter is BoolParameter)
                        {
                            p.Adapter = new BoolParameterAdapter(RecordParams.ModeIndex);
                        }
                    }
                    // The control is enabled only when the mode really has the parameter, even if
                    // an adapter is already in place.
                    p.IsEnabled = parameter != null;

                    var parameterAdapterBase = p.Adapter as ParameterAdapterBase;
                    if (parameterAdapterBase != null)
                    {
                        parameterAdapterBase.Update(Mode, paramMeta);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("ViewModel:{0}, ex:{1}", p.Name, ex);
                    p.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// UnInitialize parameters.
        /// </summary>
        private void UnInitializeParameters()
        {
            foreach (var p in Paras)
            {
                var parameterAdapterBase = p.Adapter as ParameterAdapterBase;
                if (parameterAdapterBase != null)
                {
                    try
                    {
                        // Passing nulls detaches the adapter from the old mode. Exceptions are
                        // logged one control at a time so every adapter gets the call.
                        parameterAdapterBase.Update(null, null);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("ModeViewModelBase.UnInitializeParameters({0}), ex:{1}", p.Name, ex);
                    }
                }
            }
        }

        private void ResetParameters()
        {
            foreach (var p in Paras)
            {
                p.IsEnabled = false;
            }
        }

        /// <summary>
        /// Triggered when mode active state changes.
        /// </summary>
        /// <param name="sender"><see cref="IMode">Mode</see>.</param>
        /// <param name="e">Data.</param>
        private void OnModeActiveChanged(object sender, EventArgs e)
        {
            IsActive = Mode.Active;
        }

        /// <summary>
        /// Triggered when active state of view model changes.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Only activation is pushed back to the mode. Going inactive is not, so the mode that
            // became active elsewhere drives deactivation through OnModeActiveChanged.
            if (IsActive)
            {
                if (Mode != null)
                {
                    // This is re-entrant: setting Mode.Active may raise ActiveChanged, which sets
                    // IsActive to true again. That is harmless if IsActive only notifies on a real
                    // change.
                    Mode.Active = true;
                    Parent.ActiveItem = this;
                }
            }
        }

        /// <summary>
        /// Triggered when mode visible state changes.
        /// </summary>
        /// <param name="sender"><see cref="IMode">Mode</see>.</param>
        /// <param name="e">Data.</param>
        protected virtual void OnModeVisibleChanged(object sender, EventArgs e)
        {
            // A hidden mode leaves its tab both disabled and invisible.
            IsEnabled = Mode.Visible;
            IsVisible = IsEnabled;
            if (IsVisible)
            {
                // Frozen is only read when visibility changes, so this handler sets the
                // freeze/live view and state.
                if (Mode.Visual.IsFreezed)
                {
                    // Assigning NormalView also refreshes the bottom keys and raises
                    // PanelStateChanged, but only when the value differs.
                    NormalView = PanelViewModeEnum.Freeze;
                    State = ModePanelStates.Freezed;
                }
                else
                {
                    NormalView = PanelViewModeEnum.Two;
                    State = ModePanelStates.Live;
                }
            }
            else
            {
                // NormalView is left unchanged while the tab is hidden.
                State = ModePanelStates.Hidden;
            }
        }

        /// <summary>
        /// Triggered when Mode.Meta change.
        /// </summary>
        /// <param name="sender">IMode.</param>
        /// <param name="e">Data.</param>
        void OnModeMetaChanged(object sender, EventArgs e)
        {
            ModeMeta = Mode.Meta;
        }

        /// <summary>
        /// Triggers the PanelStateChanged event.
        /// </summary>
        protected void OnPanelStateChanged()
        {
            var handle = PanelStateChanged;
            if (handle != null)
                handle(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when state of panel changed. For IPanel.
        /// </summary>
        public event EventHandler PanelStateChanged;

        /// <summary>
        /// Get name of the mode.
        /// </summary>
        /// <returns>Name as a string.</returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
