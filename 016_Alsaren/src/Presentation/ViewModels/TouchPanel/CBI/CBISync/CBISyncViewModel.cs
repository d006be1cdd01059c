/*
 * Drives the touch-panel tab for CBI sync display from a CBISyncDisplayFunction tracked through a
 * FunctionFacade. When the function is swapped, RegisterHandler moves the StateChanged
 * subscription to the new one, and the function's Running flag sets IsVisible and IsActive.
 * IsActive is written back to the function. Initialize loads parameters from the function's Tissue
 * mode when it runs, and OnInitialized refreshes a fixed set of parameter adapters from that mode.
 * Events from a therapy mode lock or unlock parameter editing and toggle CBISyncDisplay. A Save
 * button asks for confirmation, then saves the current application's parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Functions.CBISync;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Commands;
using Alsaren.Services.MessageService;


namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI.CBISync
{
    public class CBISyncViewModel : TissueViewModel
    {
        /// <summary>
        /// Calls RegisterHandler whenever the tracked function is replaced; the current instance is
        /// read through its Function property, which may be null.
        /// </summary>
        private readonly FunctionFacade<CBISyncDisplayFunction> _functionFacade;
        private TherapyIMode _therapyIMode;
        public CBISyncViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "CBISync")
        {
            // Activate is called only after the field is assigned, because ChangeState, which
            // RegisterHandler reaches, reads _functionFacade.
            _functionFacade = new FunctionFacade<CBISyncDisplayFunction>("CBISyncDisplayFunction", RegisterHandler);
            _functionFacade.Activate();
        }
        public BoolViewModel CBISyncDisplay
        {
            // The cast requires the CBISyncDisplay entry in Paras to be a BoolViewModel.
            get { return (BoolViewModel)Paras["CBISyncDisplay"]; }
        }

        /// <summary>
        /// Gets or private sets the save command.
        /// </summary>
        /// <value>The save command.</value>
        public CommandBase Save
        {
            get;
            private set;
        }

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <param name="args">The <see cref="Alsaren.Models.Base.FunctionChangedArgs{Alsaren.Models.SpecificImpl.Functions.CBISync.CBISyncDisplayFunction}"/> instance containing the event data.</param>
        private void RegisterHandler(FunctionChangedArgs<CBISyncDisplayFunction> args)
        {
            // Detaching from the replaced function first keeps its StateChanged from still
            // reaching this view model.
            CBISyncDisplayFunction oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged -= OnFunctionStateChanged;
            }
            CBISyncDisplayFunction newFunction = args.NewFunction;
            if (newFunction != null)
            {
                newFunction.StateChanged += OnFunctionStateChanged;
                // Applies the new function's Running state at once instead of waiting for its next
                // StateChanged.
                ChangeState();
            }
        }

        /// <summary>
        /// Called when function state changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnFunctionStateChanged(object sender, EventArgs e)
        {
            // The null argument is ignored; Initialize chooses between the function's Tissue mode
            // and null by itself.
            Initialize(null);
            ChangeState();
        }

        /// <summary>
        /// Changes the state.
        /// </summary>
        private void ChangeState()
        {
            if (_functionFacade.Function != null)
            {
                // Chained assignment: IsVisible is set to Running first, then IsActive gets the
                // same value; with no function, both keep their current values.
                IsActive = IsVisible = _functionFacade.Function.Running;
            }
        }

        /// <summary>
        /// Called when [mode visible changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnModeVisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Preloads the parameters.
        /// </summary>
        /// <returns></returns>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            IList<NamedViewModelBase> preParameters = base.PreLoadParameters();

            // The Save button is shown only when a probe service exists and its ShowSaveButton is
            // true.
            var service = ServiceManager.Instance.GetService<IProbeService>();
            // The display toggle comes from the shared CBIConsensusContainer instance, not a new
            // view model.
            BoolViewModel cbiSyncDisplay = CBIConsensusContainer.Instance.CBISyncDisplay;

            Save = new ButtonCommand("SavePreset", OnCBISave, null)
            {
                Icon = IconEnum.DOWNLOAD,
                IsVisible = service != null && service.ShowSaveButton
            };
            preParameters.Add(cbiSyncDisplay);
            return preParameters;
        }

        /// <summary>
        /// Called when [CBI save].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnCBISave(object obj)
        {
            // Saves for the tab's current Mode after the user confirms.
            SaveUiParameters(this.Mode);
        }

        /// <summary>
        /// Called when [is active changed].
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (_functionFacade.Function != null)
            {
                _functionFacade.Function.IsCBISyncActive = IsActive;
            }
            base.OnIsActiveChanged();
        }

        /// <summary>
        /// Saves the UI parameters.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private void SaveUiParameters(IMode mode)
        {
            // Without a message box service, nothing is saved and no prompt appears.
            var msgBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (msgBoxService != null)
            {
                var title = TranslateHelper.Translate("Warning");
                var msgBoxContent = TranslateHelper.Translate("ConfirmSave");
                var result = msgBoxService.ShowMessageBox(title, msgBoxContent,
                                MessageBoxButtonEnum.OKCancel);

                if (result == MessageBoxResultExtend.OK)
                {
                    
                    var parameterss = ServiceManager.Instance.GetService<IParametersService>();
                    var systemConfigMgr = ServiceManager.Instance.GetService<ISystemSettingManager>();
                    // When the system setting ParamsPresetMode is true and the parameters service
                    // is the simple-UI kind, saving goes through its AdvancedService instead.
                    var boolParameter = systemConfigMgr.Parameters.TryGetItem("ParamsPresetMode") as Alsaren.Models.Base.Parameters.BoolParameter;
                    bool simpleMode = boolParameter != null && boolParameter.Value;

                    var service = parameterss as Alsaren.Modules.SimpleUIModule.ISimpleUIParametersService;
                    if (service != null && simpleMode) {
                        parameterss = service.AdvancedService;
                    }

                    // Saving needs a service, a mode, a probe and an application; if any is
                    // missing, the confirmed save silently does nothing.
                    if (parameterss != null && mode != null && mode.Probe != null && mode.Probe.Application != null)
                    {
                        var application = mode.Probe.Application as ApplicationInfo;
                        // The application is saved under both its Id and its OriginalId.
                        parameterss.SaveApplicationParameters(new ParamsApplicationContext(application.Id, application.OriginalId));
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the specified mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public override void Initialize(IMode mode )
        {
            // The mode argument is ignored: a running function supplies its Tissue mode and
            // enables the tab, otherwise the base is initialized with null and IsEnabled is left
            // unchanged.
            if (_functionFacade.Function != null && _functionFacade.Function.Running)
            {
                base.Initialize(_functionFacade.Function.Tissue);
                IsEnabled = true;
            }
            else
            {
                base.Initialize(null);
            }
            // Control state is refreshed in both branches.
            this.UpdateControlState();
        }

        /// <summary>
        /// Resets the mode tab.
        /// </summary>
        protected override void ResetModeTab()
        {
            // Turns off all three flags; the IsActive change also reaches OnIsActiveChanged, which
            // writes false to the function if one exists.
            IsEnabled = false;
            IsActive = false;
            IsVisible = false;
        }

        /// <summary>
        /// Called when [is visible changed].
        /// </summary>
        protected override void OnIsVisibleChanged()
        {
            base.OnIsVisibleChanged();
            var iProbeManager = ServiceManager.Instance.GetService<IProbeManager>();
            // Looks up the CBI working mode on the active visual each time, so it follows the
            // current scan image.
            IMode mode = iProbeManager.ScanImage.ActiveVisual.WorkingModes.FirstOrDefault(x => x.Name == N.CBI);
            if (mode != null && IsVisible)
            {
                // A frozen visual shrinks the panel and marks it Freezed; a live one shows it at
                // normal size as Live. With no CBI mode or while hidden, only State becomes Hidden
                // and NormalView stays as it was.
                if (mode.Visual.IsFreezed)
                {
                    NormalView = PanelViewModeEnum.Shrink;
                    State = ModePanelStates.Freezed;
                }
                else
                {
                    NormalView = PanelViewModeEnum.Normal;
                    State = ModePanelStates.Live;
                }
            }
            else
            {
                State = ModePanelStates.Hidden;
            }
        }

        public override void UpdateBottomKeys()
        {
            // The key list is rebuilt from scratch. Full and Shrink give the replay commands
            // followed by DynamicRange and VSharpen, appended after the switch. Normal and Setup
            // give a leading null entry plus five parameter keys. Any other view leaves the list
            // empty.
            BottomKeys.Clear();
            var tmpPara = new List<NamedViewModelBase>();
            switch (NormalView)
            {
                case PanelViewModeEnum.Full:
                case PanelViewModeEnum.Shrink:
                    tmpPara.AddRange(Parent.Visual.ImageRePlayCommands);
                    tmpPara.Add(DynamicRange);
                    tmpPara.Add(VSharpen);
                    break;
                case PanelViewModeEnum.Normal:
                case PanelViewModeEnum.Setup:
                    // The null entry takes the first position, so the five keys after it start in
                    // the second.
                    BottomKeys.Add(null);
                    BottomKeys.Add(FocusPosition);
                    BottomKeys.Add(FocusNumber);
                    BottomKeys.Add(DynamicRange);
                    BottomKeys.Add(LineDensity);
                    BottomKeys.Add(VSharpen);
                    break;
            }
            BottomKeys.AddRange(tmpPara);
        }

        /// <summary>
        /// Happens when parameters have been initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            var iProbeManager = ServiceManager.Instance.GetService<IProbeManager>();

            IVisual visual = iProbeManager.ScanImage.ActiveVisual;
            if (visual != null)
            {
                // Takes the first available mode implementing ITherapy; if that mode is not a
                // TherapyIMode, the result is null and no therapy events are wired.
                _therapyIMode = visual.AvailableModes.FirstOrDefault(x => x is ITherapy) as TherapyIMode;
                if (_therapyIMode != null)
                {
                    _therapyIMode.IsPreTherapyIChanged += OnTherapyStateChanged;
                    _therapyIMode.VisibleChanged += OnTherapyModeVisibleChanged;
                }
            }
            // Each listed name must resolve in Paras to an entry whose Adapter is a
            // ParameterAdapterBase, or the cast throws. Each adapter is then refreshed from the
            // function's Tissue mode.
            if (_functionFacade.Function != null && _functionFacade.Function.Visual.Tissue != null)
            {
                IMode mode = _functionFacade.Function.Visual.Tissue;
                string[] paraNames = new[]{"Frequency", "LineDensity", "AcousticPower", "VFusion", "ImageAngle",
                    "FocusWidth", "Focus", "FocusPosition", "NearFieldFocus", "Format(L/R)", "Format(U/D)", "EdgeEnhance"};
                foreach (string paraName in paraNames)
                {
                    var adpt = (Alsaren.Modules.TouchPanelModule.ViewModelAdapters.ParameterAdapterBase)Paras[paraName].Adapter;
                    adpt.Update(mode, adpt.UIParamMeta);
                }
            }
        }

        protected override void UpdateSpecialControlState()
        {
            base.UpdateSpecialControlState();
            if (_therapyIMode != null)
            {
                // VFusion is hidden while the therapy mode is visible.
                VFusion.IsVisible = !_therapyIMode.Visible;
            }
        }

        private void OnTherapyModeVisibleChanged(object sender, EventArgs e)
        {
            // The display toggle shows when the therapy is in its pre-therapy phase or its mode is
            // hidden; hiding the therapy mode also unlocks the parameters.
            CBISyncDisplay.IsVisible = _therapyIMode.IsPreTherapyI || !_therapyIMode.Visible;
            if (!_therapyIMode.Visible)
            {
                EnableParameter();
            }
        }
        private void OnTherapyStateChanged(object sender, EventArgs e)
        {
            CBISyncDisplay.IsVisible = _therapyIMode.IsPreTherapyI || !_therapyIMode.Visible;
            // Pre-therapy unlocks parameter editing and anything else locks it; e.g. with the mode
            // visible and IsPreTherapyI false, the toggle hides and every listed parameter stops
            // accepting index changes.
            if (_therapyIMode.IsPreTherapyI)
            {
                EnableParameter();
            }
            else
            {
                DisableParameter();
            }
        }

        private void EnableParameter()
        {
            Frequency.CanChangeIndex = true;
            DynamicRange.CanChangeIndex = true;
            LineDensity.CanChangeIndex = true;

            // Only the enable path touches Smooth.IsEnabled, so after DisableParameter Smooth
            // stays enabled but cannot change its index.
            Smooth.IsEnabled = true;
            bool canChangeIndex = true;
            PowerOutput.CanChangeIndex = canChangeIndex;
            Smooth.CanChangeIndex = canChangeIndex;
            Biospy.CanChangeIndex = canChangeIndex;
            ImageAngle.CanChangeIndex = canChangeIndex;
            Persistence.CanChangeIndex = canChangeIndex;
            GrayFilter.CanChangeIndex = canChangeIndex;
            VSpeckle.CanChangeIndex = canChangeIndex;
            VFusion.CanChangeIndex = canChangeIndex;
            EdgeEnhance.CanChangeIndex = canChangeIndex;
        }
        private void DisableParameter()
        {
            Frequency.CanChangeIndex = false;
            DynamicRange.CanChangeIndex = false;
            LineDensity.CanChangeIndex = false;
            bool canChangeIndex = false;
            PowerOutput.CanChangeIndex = canChangeIndex;
            Smooth.CanChangeIndex = canChangeIndex;
            Biospy.CanChangeIndex = canChangeIndex;
            ImageAngle.CanChangeIndex = canChangeIndex;
            Persistence.CanChangeIndex = canChangeIndex;
            GrayFilter.CanChangeIndex = canChangeIndex;
            VSpeckle.CanChangeIndex = canChangeIndex;
            VFusion.CanChangeIndex = canChangeIndex;
            EdgeEnhance.CanChangeIndex = canChangeIndex;
        }
    }
}
