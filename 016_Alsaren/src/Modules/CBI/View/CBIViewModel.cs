/*
 * Drives the CBI touch-panel view model: it builds the CBI-specific controls, tracks the active
 * CBI mode and shows or enables buttons as CBI starts, stops, freezes or hides. OnModeChanged
 * moves event subscriptions and a storage limitation breaker from the old mode to the new one.
 * OnInitialized finds the sync-display function and the therapy mode, whose events then switch
 * parameters between editable and locked. Start, Stop and the destroy control flip visibility as a
 * group, and entering TherapyI first stops any running CBI and clears AutoSave. Quit stops the
 * sync function, hides the therapy mode, unlocks parameters and hides the CBI mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Modules.SimpleUIModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Functions.CBISync;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Presentation.ViewModels.TouchPanel.CBI;
using Alsaren.Models.Base.ImageStorage;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Modules.CBI.View
{
    /// <summary>
    /// The Paras-based properties below index by the names given to the view models in
    /// PreLoadParameters, so a renamed view model must keep the same key or the cast lookup fails.
    /// </summary>
    public class CBIViewModel : TissueViewModel
    {
        /// <summary>
        /// Mode whose events are currently hooked; OnModeChanged compares against it to unhook the
        /// previous mode before hooking the next.
        /// </summary>
        private CBIMode _cbiMode;
        private TherapyIMode _therapyIMode;
        /// <summary>
        /// Held only while a live CBI mode is attached; disposed and nulled when that mode is
        /// replaced.
        /// </summary>
        private IDisposable _storageLimitationBreaker = null;
        /// <summary>
        /// Backing field for Function, whose setter moves the StateChanged subscription.
        /// </summary>
        private CBISyncDisplayFunction _function;

        public BoolViewModel AutoSave
        {
            get { return (BoolViewModel)Paras["CBIAutoSave"]; }
        }

        public UpDownViewModel AutoSaveInterval
        {
            get { return (UpDownViewModel)Paras["CBIAutoSaveInterval"]; }
        }

        public BoolViewModel CBIAnalysis
        {
            get { return (BoolViewModel)Paras["CBIAnalysis"]; }
        }

        public BoolViewModel PerfusionParametricImaging
        {
            // Both this and CBISyncDisplay come from Paras, but CBISyncDisplay is the shared
            // instance from CBIConsensusContainer rather than one created here.
            get { return (BoolViewModel)Paras["PerfusionParametricImaging"]; }
        }

        public BoolViewModel CBIDestroy
        {
            get { return (BoolViewModel)Paras["CBIDestroy"]; }
        }

        public BoolViewModel CBIHar
        {
            get { return (BoolViewModel)Paras["CBIHar"]; }
        }

        public BoolViewModel CBISyncDisplay
        {
            get { return (BoolViewModel)Paras["CBISyncDisplay"]; }
        }

        public CommandBase Quit { get; private set; }

        public CommandBase Save { get; private set; }

        public CommandBase Start { get; private set; }

        public CommandBase Stop { get; private set; }

        public BoolViewModel TherapyI { get; private set; }

        public bool IsSupportSyncDisplay
        {
            get
            {
               // Needs "Contrast imaging" set to 1; SupportCBISyncDisplay defaults to 1, so with
               // only contrast imaging configured this returns true, and with neither configured
               // it returns false.
               return Infrastructure.ResourceManager.GetValue<int>("Product-OptionalFeatures", "Contrast imaging", 0) == 1
                   &&Infrastructure.ResourceManager.GetValue<int>("Product-GeneralSpecification", "SupportCBISyncDisplay", 1) == 1;
            }
        }

        public bool IsSupportTherapy
        {
            get
            {
                // Both options default to 0, so therapy support needs "Contrast imaging" and
                // "VFlash" explicitly set to 1.
                return Infrastructure.ResourceManager.GetValue<int>("Product-OptionalFeatures", "Contrast imaging", 0) == 1
                  && Infrastructure.ResourceManager.GetValue<int>("Product-OptionalFeatures", "VFlash", 0) == 1;
            }
        }

        public CBIViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "CBI")
        {
            // Creates the Start, Stop, Quit and Save commands after the base constructor has
            // finished.
            InitializeFakeViewModels();
        }

        protected override void OnModeChanged()
        {
            // Runs only when the mode object actually changes; re-raising with the same mode just
            // falls through to the base handler.
            if (!Equals(_cbiMode, Mode))
            {
                //Clear
                if (_cbiMode != null)
                {
                    // Subscriptions were only made for modes with a live visual, so only those are
                    // unhooked here.
                    if (_cbiMode.Visual is ILiveVisual)
                    {
                        ((ILiveVisual)_cbiMode.Visual).FreezedChanged -= OnLiveVisualFreezedChanged;
                        // CBIStore is attached only while AutoSave is on, so it is detached under
                        // the same condition.
                        if (_cbiMode.AutoSave)
                        {
                            _cbiMode.CBIStore -= OnCBIStore;
                        }
                        _cbiMode.AutoSaveChanged -= OnAutoSaveChanged;

                        if (_storageLimitationBreaker != null)
                        {
                            _storageLimitationBreaker.Dispose();
                            _storageLimitationBreaker = null;
                            Logger.WriteLineVerbose("SampleCBI LimitationBreaker Destroy");
                        }
                    }
                }

                // The cast means Mode must be null or a CBIMode; any other mode type throws
                // InvalidCastException here.
                _cbiMode = (CBIMode)Mode;

                //Set
                if (_cbiMode != null)
                {
                    if (_cbiMode.Visual is ILiveVisual)
                    {
                        ((ILiveVisual)_cbiMode.Visual).FreezedChanged += OnLiveVisualFreezedChanged;
                        _cbiMode.AutoSaveChanged += OnAutoSaveChanged;
                        // Called once by hand so the CBIStore subscription and interval visibility
                        // match the new mode's current AutoSave value without waiting for a change
                        // event.
                        OnAutoSaveChanged(_cbiMode, EventArgs.Empty);

                        if (_storageLimitationBreaker == null)
                        {
                            _storageLimitationBreaker = VrdImageStorage.CreateLimitationBreaker();
                            Logger.WriteLineVerbose("SampleCBI LimitationBreaker Create");
                        }

                        // A mode that has not started CBI gets the stopped layout: Start shown,
                        // Stop and destroy hidden, destroy halted.
                        if (!_cbiMode.CBIStarted)
                        {
                            OnCBIStop(null);
                        }
                    }
                }
            }
            base.OnModeChanged();
        }

        private void OnLiveVisualFreezedChanged(object sender, EventArgs e)
        {
            // Freezing or unfreezing the live image halts any destroy in progress; the guard skips
            // this before the destroy control and its adapter exist.
            if (CBIDestroy == null || CBIDestroy.Adapter == null) return;

            ((CBIDestroyAdapter)CBIDestroy.Adapter).StoptDestroy();
        }

        protected override void OnModeVisibleChanged(object sender, EventArgs e)
        {
            // Stop CBI and refresh the CBI panel
            if (_cbiMode != null && !_cbiMode.Visible && _cbiMode.Visual is ILiveVisual)
            {
                // Hiding a live CBI mode forces the stopped state so CBI does not stay flagged as
                // started while off screen.
                OnCBIStop(null);
            }

            if (Mode == null || !Mode.Visible)
            {
                IsVisible = false;
                IsActive = false;
                IsEnabled = false;
            }
            else
            {
                if (IsSupportTherapy)
                {
                    // TherapyI is shown only if the visual offers a therapy mode and the product
                    // supports therapy.
                    bool isTherapyVisible = Mode.Visual.AvailableModes.Any(x => x is ITherapy);
                    TherapyI.IsVisible = isTherapyVisible;
                }
                else
                {
                    TherapyI.IsVisible = false;
                }

                CBISyncDisplay.IsVisible = IsSupportSyncDisplay;
                // In this branch Mode.Visible is true, so the panel becomes enabled and visible
                // together.
                IsEnabled = Mode.Visible;
                IsVisible = IsEnabled;

                if (IsVisible)
                {
                    // Each time the panel is shown, the dbaResolution parameter of the mode is set
                    // to false if the mode has one.
                    ParameterBase paresp = Mode.Parameters.FirstOrDefault(x => (int)x.NameId() == CBIParameterNames.dbaResolution);
                    if (paresp != null)
                    {
                        paresp.SetFromObject(false);
                    }

                    // The panel view and state follow whether the image is frozen when the panel
                    // becomes visible.
                    if (Mode.Visual.IsFreezed)
                    {
                        NormalView = PanelViewModeEnum.Freeze;
                        State = ModePanelStates.Freezed;

                    }
                    else
                    {
                        NormalView = PanelViewModeEnum.Live;
                        State = ModePanelStates.Live;
                    }
                }
                //If this CBI mode is invisible.
                else
                {
                    State = ModePanelStates.Hidden;
                }
            }
        }

        /// <summary>
        /// Change the enable state according to the AutoSave state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAutoSaveChanged(object sender, EventArgs e)
        {
            // Each call with AutoSave on adds the CBIStore handler, and each call with it off
            // removes one; the interval control is shown only while AutoSave is on.
            if (_cbiMode != null)
            {
                if (_cbiMode.AutoSave)
                {
                    _cbiMode.CBIStore += OnCBIStore;
                    AutoSaveInterval.IsVisible = true;
                }
                else
                {
                    _cbiMode.CBIStore -= OnCBIStore;
                    AutoSaveInterval.IsVisible = false;
                }
            }

        }

        /// <summary>
        /// Initializes this CBI View Model
        /// </summary>
        /// <returns></returns>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            // Base parameters come first; the CBI controls below are appended after them.
            IList<NamedViewModelBase> paras = base.PreLoadParameters();

            BoolViewModel cbisyncDisplay = CBIConsensusContainer.Instance.CBISyncDisplay;
            // TherapyI is kept as a property and not added to the returned list.
            TherapyI = new BoolViewModel("VFlash")
            {
                Adapter = new TherapyIAdapter(),
                Icon = IconEnum.CBITherapy
            };

            BoolViewModel cbiHar = new BoolViewModel("CBIHar")
            {
                Icon = IconEnum.CBIHarm
            };

            // Hidden at first; OnCBIStart shows it and OnCBIStop hides it again.
            BoolViewModel cbiDestroy = new BoolViewModel("CBIDestroy")
            {
                Icon = IconEnum.CBIDestroy,
                Adapter = new CBIDestroyAdapter(CBIParameterNames.DestroyIndex, "CBIDestroy"),
                IsVisible = false
            };

            BoolViewModel cbiAutoSave = new BoolViewModel("CBIAutoSave")
            {
                Icon = IconEnum.CBIAutoSave
            };

            // Hidden until AutoSave is turned on by OnAutoSaveChanged or TherapyI is unchecked
            // with AutoSave checked.
            UpDownViewModel cbiAutoSaveInterval = new UpDownViewModel("CBIAutoSaveInterval")
            {
                IsVisible = false
            };

            BoolViewModel cbiAnalysis = new BoolViewModel("CBIAnalysis")
            {
                Description = "Analysis",
                Icon = IconEnum.CBIAnalysis,
                IsCustomized = true,
                Adapter = new CBIAnalysisFunctionAdapter()
            };

            BoolViewModel ppi = new BoolViewModel("PerfusionParametricImaging")
            {
                Description = "PPI",
                Icon = IconEnum.CBIParametricImaging,
                IsCustomized = true,
                Adapter = new PerfusionParametricImagingAdapter()
            };

            paras.Add(cbisyncDisplay);
            paras.Add(cbiHar);
            paras.Add(cbiDestroy);
            paras.Add(cbiAutoSave);
            paras.Add(cbiAutoSaveInterval);
            paras.Add(cbiAnalysis);
            paras.Add(ppi);

            //Special processing for the parameter "Format".
            //Note that the following two parameters come from the
            //CBISync group while the parameter "Format" is defined in
            //the UI part of this module. This approach is to make sure
            //the index of "Format" controller is compatible with the
            //elements in the DescriptionDataSource of CBI scan.lst file.
            NamedViewModelBase formatLr = paras.FirstOrDefault(x => x.Name == @"Format(L/R)");
            if (formatLr != null)
            {
                paras.Remove(formatLr);
            }

            NamedViewModelBase formatUd = paras.FirstOrDefault(x => x.Name == @"Format(U/D)");
            if (formatLr != null)
            {
                paras.Remove(formatLr);
            }

            // Any pre-existing format entries are dropped so that exactly the two controls added
            // below remain, placed at the end of the list.
            if (formatUd != null)
            {
                paras.Remove(formatUd);
            }

            paras.Add(new BoolViewModel(@"Format(L/R)")
            {
                Icon = IconEnum.ImageFormat,
                Description = @"Format(L/R)",
                Adapter = new CBISyncParameterSyncWithCBIAdapter(CBIParameterNames.dbaFormat)
            });

            paras.Add(new BoolViewModel(@"Format(U/D)")
            {
                Icon = IconEnum.ImageFormatI,
                Description = @"Format(U/D)",
                Adapter = new CBISyncParameterSyncWithCBIAdapter(CBIParameterNames.dbaFormatUd)
            });

            // PreIsCheckedChange runs before the check state changes, letting OnPreTherapyIChecked
            // stop CBI first; IsCheckedChanged then updates visibility.
            TherapyI.PreIsCheckedChange += OnPreTherapyIChecked;
            TherapyI.IsCheckedChanged += OnTherapyIIsCheckedChanged;

            return paras;
        }

        private void OnTherapyIIsCheckedChanged(object sender, EventArgs e)
        {
            // While TherapyI is checked, Start and AutoSave are hidden; unchecking shows them
            // again. Example: checked gives Start.IsVisible = false and AutoSave.IsVisible =
            // false.
            Start.IsVisible = AutoSave.IsVisible = !TherapyI.IsChecked;
            AutoSaveInterval.IsVisible = AutoSave.IsChecked;
        }

        private void OnPreTherapyIChecked(object sender, EventArgs e)
        {
            // When CBI is running with AutoSave on, AutoSave is cleared, CBI stopped and one store
            // taken directly through OnCBIStore before therapy begins.
            if (Stop.IsVisible && AutoSave.IsChecked)
            {
                AutoSave.IsChecked = false;
                Stop.Execute(null);
                OnCBIStore(null, null);
            }

            // Stops CBI, clearing AutoSave, if Stop is still visible after the block above.
            if (Stop.IsVisible)
            {
                AutoSave.IsChecked = false;
                Stop.Execute(null);
            }

            if (AutoSave.IsChecked)
            {
                // If AutoSave is still checked, its index is reset to 0.
                AutoSave.Index = 0;
            }
        }

        /// <summary>
        /// Initializes ViewModels and Commands
        /// </summary>
        private void InitializeFakeViewModels()
        {
            Start = new ButtonCommand("Start", OnCBIStart, null, null) { Icon = IconEnum.CBILaunch };
            Stop = new ButtonCommand("Stop", OnCBIStop, null, null) { Icon = IconEnum.CBIStop, IsVisible = false };
            Quit = new ButtonCommand("CBIQuit", OnCBIQuit, null, null) { Icon = IconEnum.CBIQuit };

            // The Save button appears only when a probe service is registered and reports
            // ShowSaveButton as true.
            var probeService = ServiceManager.Instance.GetService<IProbeService>(); 
            Save = new ButtonCommand("SavePreset", OnCBISave, null, null)
            {
                Icon = IconEnum.CBISave,
                IsVisible = probeService != null && probeService.ShowSaveButton
            };
        }

        /// <summary>
        /// Store CBI Store before entering into AutoSave.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCBIStore(object sender, EventArgs e)
        {
            // Stores to every destination through the clipboard service; if no such service is
            // registered nothing is stored.
            var sp = ServiceManager.Instance.GetService<IClipboardService>();
            if(sp != null)
            {
                sp.StoreVrd(StoreDestinationEnum.All, new ExtraCommand());
            }
        }

        /// <summary>
        /// Software processing for CBI Button: Start
        /// </summary>
        /// <param name="arg"></param>
        private void OnCBIStart(object arg)
        {
            // Without an attached CBI mode the buttons are left unchanged.
            if (_cbiMode != null)
            {
                Start.IsVisible = false;
                Stop.IsVisible = true;
                CBIDestroy.IsVisible = true;
                _cbiMode.CBIStarted = true;
            }
        }

        /// <summary>
        /// Software processing for CBI Button: Stop
        /// </summary>
        /// <param name="arg"></param>
        private void OnCBIStop(object arg)
        {
            // The destroy is halted even when no CBI mode is attached; the button and flag updates
            // below need a mode.
            if (CBIDestroy != null && CBIDestroy.Adapter != null)
            {
                ((CBIDestroyAdapter)CBIDestroy.Adapter).StoptDestroy();
            }

            if (_cbiMode != null)
            {
                Start.IsVisible = true;
                Stop.IsVisible = false;
                CBIDestroy.IsVisible = false;
                _cbiMode.CBIStarted = false;
            }
        }

        /// <summary>
        /// Software processing for CBI Button: Quit
        /// </summary>
        /// <param name="arg"></param>
        private void OnCBIQuit(object arg)
        {
            // Stops the sync-display function before leaving, which also raises its state change
            // handling if it is subscribed.
            if (Function != null)
            {
               Function.Running = false;
            }
            
            QuitTherapy();

            EnableParameter();
            // Parameters are unlocked before the mode is hidden so the next mode does not inherit
            // a locked state.
            Mode.Visible = false;
        }

        private void QuitTherapy()
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager != null)
            {
                // The therapy mode is found among the live visual's working modes, not through
                // _therapyIMode, so this works even if OnInitialized did not find one.
                var liveVisual = probeManager.ScanImage.LiveVisual;
                if (liveVisual != null)
                {
                    var therapyIMode = liveVisual.WorkingModes.FirstOrDefault(x => x is TherapyIMode);
                    if (therapyIMode != null)
                    {
                        therapyIMode.Visible = false;
                    }
                }
            }
        }

        private void OnCBISave(object arg)
        {
            SaveUiParameters(Mode);
        }

        /// <summary>
        /// Shared entry point for saving the current application's parameters; returns without
        /// saving if there is no message box service or the user does not answer Yes.
        /// </summary>
        internal static void SaveUiParameters(IMode mode)
        {
            var message = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (message == null) return;

            var title = TranslateHelper.Translate("Warning");
            var content = TranslateHelper.Translate("ConfirmSave");
            var ret = message.ShowMessageBox(title, content, MessageBoxButtonEnum.YesNo, true, null);
            if (ret != MessageBoxResultExtend.Yes) return;

            var service = ServiceManager.Instance.GetService<IParametersService>();
            //若是简单模式，则使用高级模式的保存服务
            var systemService = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // ParamsPresetMode counts as on only when it exists as a BoolParameter whose value is
            // true.
            var isPresetMode = systemService.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
            var modeStatus = isPresetMode != null && isPresetMode.Value;
            var simpleService = service as ISimpleUIParametersService;
            if (simpleService != null && modeStatus)
            {
                service = simpleService.AdvancedService;
            }

            // Saving needs a parameters service and a mode with a probe and application; the
            // context carries both the application's Id and OriginalId.
            if (service != null && mode != null && mode.Probe != null && mode.Probe.Application != null)
            {
                var app = mode.Probe.Application;
                service.SaveApplicationParameters(new ParamsApplicationContext(app.Id, app.OriginalId));
            }
        }

        protected override void ResetModeTab()
        {
            // Resetting leaves the CBI tab disabled, inactive and hidden.
            IsEnabled = false;
            IsActive = false;
            IsVisible = false;
        }

        public override void UpdateBottomKeys()
        {
            base.UpdateBottomKeys();
            // The base builds the bottom keys; CBI removes VSharpen from that set.
            BottomKeys.Remove(VSharpen);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            //Register the event to handle the state change of the DisplaySync function.
            Function = Mode.Visual.SupportedFunctions.TryGetItem("CBISyncDisplayFunction") as CBISyncDisplayFunction;
            // The cast yields null if the therapy mode found is not a TherapyIMode, and then no
            // therapy events are hooked.
            _therapyIMode = Mode.Visual.AvailableModes.FirstOrDefault(x => x is ITherapy) as TherapyIMode;

            if (_therapyIMode != null)
            {
                _therapyIMode.IsPreTherapyIChanged += OnTherapyStateChanged;
                _therapyIMode.VisibleChanged += OnTherapyModeVisibleChanged;
            }

            var adapter = TherapyI.Adapter as TherapyIAdapter;
            if (adapter != null)
            {
                // The TherapyI adapter is initialized here and again in OnUninitialized.
                adapter.Initialize();
            }
        }

        private void OnTherapyModeVisibleChanged(object sender, EventArgs e)
        {
            // Sync display is shown while therapy is in its pre-therapy stage or the therapy mode
            // is hidden. Example: Visible true and IsPreTherapyI false hides it.
            CBISyncDisplay.IsVisible = _therapyIMode.IsPreTherapyI || !_therapyIMode.Visible;

            if (!_therapyIMode.Visible)
            {
                // Leaving therapy restores editable parameters.
                EnableParameter();
            }
        }

        private void OnTherapyStateChanged(object sender, EventArgs e)
        {
            CBISyncDisplay.IsVisible = _therapyIMode.IsPreTherapyI || !_therapyIMode.Visible;

            // Parameters stay editable in the pre-therapy stage and are locked once therapy
            // proceeds past it.
            if (_therapyIMode.IsPreTherapyI)
            {
                EnableParameter();
            }
            else
            {
                DisableParameter();
            }
        }

        protected override void UpdateSpecialControlState()
        {
            base.UpdateSpecialControlState();

            if (_therapyIMode != null)
            {
                // VFusion is hidden while the therapy mode is visible and shown when it is hidden.
                VFusion.IsVisible = !_therapyIMode.Visible;
            }
        }

        private void EnableParameter()
        {
            // Unlike DisableParameter, this also sets Smooth.IsEnabled; DisableParameter leaves
            // IsEnabled untouched.
            Frequency.CanChangeIndex = true;
            DynamicRange.CanChangeIndex = true;
            LineDensity.CanChangeIndex = true;
            Smooth.IsEnabled = true;
            // Chained assignment gives every listed control the same CanChangeIndex value.
            EdgeEnhance.CanChangeIndex =
                VFusion.CanChangeIndex =
                    VSpeckle.CanChangeIndex =
                        GrayFilter.CanChangeIndex =
                            Persistence.CanChangeIndex =
                                ImageAngle.CanChangeIndex =
                                    Biospy.CanChangeIndex =
                                        Smooth.CanChangeIndex = PowerOutput.CanChangeIndex = true;
        }

        private void DisableParameter()
        {
            Frequency.CanChangeIndex = false;
            DynamicRange.CanChangeIndex = false;
            LineDensity.CanChangeIndex = false;
            EdgeEnhance.CanChangeIndex =
                VFusion.CanChangeIndex =
                    VSpeckle.CanChangeIndex =
                        GrayFilter.CanChangeIndex =
                            Persistence.CanChangeIndex =
                                ImageAngle.CanChangeIndex =
                                    Biospy.CanChangeIndex =
                                        Smooth.CanChangeIndex = PowerOutput.CanChangeIndex = false;
        }

        private CBISyncDisplayFunction Function
        {
            get { return _function; }
            set
            {
                // Setting the same instance does nothing, so the handler is never attached twice
                // through this setter.
                if (_function != value)
                {
                    if (_function != null)
                    {
                        _function.StateChanged -= OnCBISyncFunctionStateChanged;
                    }

                    _function = value;

                    if (_function != null)
                    {
                        _function.StateChanged += OnCBISyncFunctionStateChanged;
                        // Runs the handler once at once so panel state reflects the function's
                        // current Running value.
                        OnCBISyncFunctionStateChanged(_function, null);
                    }
                }
            }
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCBISyncFunctionStateChanged(object sender, EventArgs e)
        {
            //准备扫查
            if (!Function.Running && _cbiMode != null)
            {
                IsActive = true;
            }

            if (Function.Running && _cbiMode != null)
            {
                // While running, the panel becomes active only if a TherapyI panel exists among
                // the parent's items and is hidden; with no such panel, IsActive is left as it
                // was.
                var therapyI = Parent.Items.FirstOrDefault(x => x is Presentation.ViewModels.TouchPanel.CBI.TherapyI.TherapyIModeViewModel);
                if (therapyI != null && !therapyI.IsVisible)
                {
                    IsActive = true;
                }
            }

            // Control state is refreshed after every function state change, whichever branch ran.
            UpdateControlState();
        }

        protected override void OnUninitialized(IMode oldMode)
        {
            // Clearing Function detaches the StateChanged handler before the base tears down.
            Function = null;

            if (TherapyI != null)
            {
                var adapter = TherapyI.Adapter as TherapyIAdapter;
                if (adapter != null)
                {
                    adapter.Initialize();
                }
            }

            base.OnUninitialized(oldMode);
        }
    }
}
