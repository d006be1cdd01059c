/*
 * Abstract view model behind the 4D/3D mode panels: it presents the current mode's parameters as
 * named view models, wires the panel's command buttons, and keeps control visibility in step with
 * the mode's 4D state. PreLoadParameters builds the parameter list once, and the property getters
 * later fetch entries from Paras by the same names. OnInitialized attaches to the mode's
 * FourDStateChanged and FlowType events and runs both handlers once, and OnUninitialized detaches
 * them from the old mode. Each state change runs OnPanelStateChanged, UpdateBottomKeys and
 * UpdateControlState before FourDState is raised. All buttons share OnMyCommandExecuted, which
 * dispatches on the sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Alsaren.DataManager;
using Alsaren.DataManager.Base;
using Alsaren.DataManager.Infrastructure;

using Alsaren.Mode.Interfaces;
using Alsaren.Models.Base;
//using Alsaren.Models.Base.Analysis;
//using Alsaren.Models.Base.Presets;
using Alsaren.Models.Base.Parameters;
//using Alsaren.Models.Base.Measurements;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.FourDMode;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
//using Alsaren.Infrastructure.Events;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.InputServices;
using Alsaren.Services.MessageService;
using Alsaren.Utilities;
//using Alsaren.Infrastructure.Events.EventAggregation;


using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Modules.SimpleUIModule;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using PV = Alsaren.DataManager.Infrastructure.RecordParams;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
//using Alsaren.Modules.ProbApplicationModule.MmtPreset;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;

using Alsaren.Services.SystemServices;
using Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels;


namespace Alsaren.Modules.FourD.View.ModeViewModels
{
public abstract class D4ModeVMBase : ModeViewModelBase
{
    /// <summary>
    /// The as cast gives null when the item found under this key is not a Tissue4DFunction.
    /// </summary>
    protected Tissue4DFunction FourDFunction { get { return Mode.Visual.SupportedFunctions.TryGetItem("Tissue4DFunction") as Tissue4DFunction; } }


    /// <summary>
    /// A null FourDMode counts as replay, as does any visual that is not an ILiveVisual. Replay
    /// hides SavePreset and ActiveCategory in UpdateControlState and skips the GoToPre3D and
    /// unfreeze steps in OnIsActiveChanged.
    /// </summary>
    public bool IsReplay
    {
        get
        {
            // FourDMode is read once, so the null check and the Visual access use the same
            // instance.
            var fourDMode = FourDMode;
            return fourDMode == null || !(fourDMode.Visual is ILiveVisual);
        }
    }

    /// <summary>
    /// True only when the RenderMap index is between 3 and 6 inclusive: an index of 4 gives true,
    /// and 2 or 7 give false. A null FourDMode gives false.
    /// </summary>
    protected bool IsSpecificPerspectiveRenderModesSelected()
    {
        if (FourDMode != null)
        {
            int renderMap = FourDMode.Parameters.GetItem<StringParameter>(RecordParams.RenderMap).Index;
            if (renderMap >= 3 && renderMap <= 6)
            {
                return true;
            }
        }
        return false;
    }

    bool _isInTouch3DRotatePanel;
    public bool IsInTouch3DRotatePanel
    {
        get { return _isInTouch3DRotatePanel; }
        set
        {
            // Assigning the current value again does nothing, so the bottom keys are not rebuilt.
            if (_isInTouch3DRotatePanel != value)
            {
                _isInTouch3DRotatePanel = value;
                if (_isInTouch3DRotatePanel)
                {
                    // Entering the rotate panel replaces the bottom keys with Threshold and
                    // Transparency, or leaves the list empty when a render map index in 3..6 is
                    // selected.
                    BottomKeys.Clear();                   

                    if (!IsSpecificPerspectiveRenderModesSelected())
                    {
                        BottomKeys.Add(Threshold);
                        BottomKeys.Add(Transparency);
                    }
                    // Bindings are notified once, after the list has been rebuilt in place.
                    RaisePropertyChanged(() => BottomKeys);                    
                }
                else
                {
                    // Leaving the panel restores the usual key set through UpdateBottomKeys.
                    UpdateBottomKeys();
                }
            }
        }
    }

    /// <summary>
    /// This is null whenever the current mode is not a Tissue4DModeBase, which is why most members
    /// check it before use.
    /// </summary>
    Tissue4DModeBase FourDMode
    {
        get
        {
            return Mode as Tissue4DModeBase;
        }
    }

    /// <summary>
    /// Created in the constructor; its CurveBound and LockRoi entries go into the parameter list.
    /// </summary>
    public RoiViewModel Roi { get; private set; }

    #region parameters
    /// <summary>
    /// Each getter casts the entry created under the same name in PreLoadParameters. The cast type
    /// must match the type created there, because a mismatched explicit cast throws
    /// InvalidCastException.
    /// </summary>
    public ChoicesViewModel DisplayFormat
    {
        get { return (ChoicesViewModel)Paras["DisplayFormat"]; }
    }
    public ChoicesViewModel ActiveImageReference
    {
        get { return (ChoicesViewModel)Paras["ImageReference"]; }
    }


    public ChoicesViewModel ROIShape
    {
        get { return (ChoicesViewModel)Paras["ROIShape"]; }
    }

    /// <summary>
    /// Reads the entry created under the name VSpeckle.
    /// </summary>
    public UpDownViewModel SR
    {
        get { return (UpDownViewModel)Paras["VSpeckle"]; }
    }
    public UpDownViewModel Quality
    {
        get { return (UpDownViewModel)Paras["Quality"]; }
    }
    public UpDownViewModel Threshold
    {
        get { return (UpDownViewModel)Paras["Threshold"]; }
    }
    public UpDownViewModel Transparency
    {
        get { return (UpDownViewModel)Paras["Transparency"]; }
    }
    #endregion

    public UpDownViewModel Mix
    {
        get { return (UpDownViewModel)Paras["Mix"]; }
    }

    public UpDownViewModel VolumeAngle
    {
        get { return (UpDownViewModel)Paras["VolumeAngle"]; }
    }

    public UpDownViewModel PlaneSize
    {
        get { return (UpDownViewModel)Paras["PlaneSize"]; }
    }

    public ChoicesViewModel RotationDirection
    {
        get { return (ChoicesViewModel)Paras["RotationDirection"]; }
    }

    public UpDownViewModel RotationAngle
    {
        get { return (UpDownViewModel)Paras["RotationAngle"]; }
    }

    public UpDownViewModel MoveStep
    {
        get { return (UpDownViewModel)Paras["MovementStep"]; }
    }

    public BoolViewModel ContinuePlayback
    {
        get { return (BoolViewModel)Paras["ContinuePlayback"]; }
    }

    public ButtonCommand MultiCut { get; private set; }
    public UpDownViewModel Speed
    {
        get { return (UpDownViewModel)Paras["Speed"]; }
    }
    public ChoicesViewModel RenderOritination
    {
        get { return (ChoicesViewModel)Paras["RenderOritination"]; }
    }

    #region McutParameters
    /// <summary>
    /// Reads the entry keyed MCutDisplayFormat, which is the same object the MCutDisplayFormat
    /// property returns.
    /// </summary>
    public UpDownViewModel SliceNumber
    {
        get { return (UpDownViewModel)Paras["MCutDisplayFormat"]; }
    }
    public UpDownViewModel SlicePosition
    {
        get { return (UpDownViewModel)Paras["SlicePosition"]; }
    }
    public UpDownViewModel PrevNextSlice
    {
        get { return (UpDownViewModel)Paras["PrevNextSlice"]; }
    }
    public UpDownViewModel CutAngle
    {
        get { return (UpDownViewModel)Paras["CutAngle"]; }
    }
    public UpDownViewModel Interval
    {
        get { return (UpDownViewModel)Paras["Interval"]; }
    }
    public ChoicesViewModel CutPlane
    {
        get { return (ChoicesViewModel)Paras["CutPlane"]; }
    }
    public ChoicesViewModel FlowColorMap
    {
        get { return (ChoicesViewModel)Paras["ColorMap"]; }
    }
    public ColorMapChoicesViewModel BMap
    {
        get { return (ColorMapChoicesViewModel)Paras["BMap"]; }
    }
    public ChoicesViewModel BColorMapRend
    {
        get { return (ChoicesViewModel)Paras["BColorMapRend"]; }
    }
    public ButtonCommand CancelMultiCut { get; private set; }
    public UpDownViewModel MCutDisplayFormat
    {
        get { return (UpDownViewModel)Paras["MCutDisplayFormat"]; }
    }
    #endregion
    public ChoicesViewModel ColorRenderType
    {
        get { return (ChoicesViewModel)Paras["ColorRenderType"]; }
    }
    /// <summary>
    /// The key contains a space, and the entry is created with IsVisible false.
    /// </summary>
    public ChoicesViewModel RenderResolution
    {
        get { return (ChoicesViewModel)Paras["Render Resolution"]; }
    }

    /// <summary>
    /// Returned without a cast, as the base NamedViewModelBase.
    /// </summary>
    public NamedViewModelBase EditRoi
    {
        get { return Paras["RenderRoiEdit"]; }

    }
    /// <summary>
    /// The key contains a space, and the entry starts hidden.
    /// </summary>
    public UpDownViewModel LightPos
    {
        get { return (UpDownViewModel)Paras["Light Position"]; }
    }

    public UpDownViewModel Flip3D
    {
        get { return (UpDownViewModel)Paras["Flip3D"]; }
    }

    public UpDownViewModel RefSlicePosition
    {
        get { return (UpDownViewModel)Paras["RefSlicePosition"]; }
    }

    public ChoicesViewModel ActiveCategory
    {
        get { return (ChoicesViewModel)Paras["ActiveCategory"]; }
    }

    public BoolViewModel EnableDepthMapping
    {
        get
        {
            return (BoolViewModel)Paras["EnableDepthMapping"];
        }
    }

    public UpDownViewModel Smooth
    {
        get { return (UpDownViewModel)Paras["Smooth"]; }
    }



    #region Vocal

    public ButtonCommand VocalView { get; private set; }
    public ButtonCommand CancelVocal { get; private set; }

    public VocalViewModel VocalViewModel { get; private set; }

    #endregion

    FourDModesContainer _container;

    /// <summary>
    /// PreLoadParameters reads Roi.CurveBound, Roi.LockRoi and VocalViewModel, so these must exist
    /// before the parameter list is built.
    /// </summary>
    protected D4ModeVMBase(FourDModesContainer rootViewModel, string name)
        : base(rootViewModel, name)
    {
        _container = rootViewModel;

        Roi = new RoiViewModel(this);

        BackToB = new ButtonCommand("BackToB", null) { Icon = IconEnum.Back };

        // Shown only when the optional-feature setting equals exactly 1, with 0 used as the
        // default. This is the same test that Is3DSubFunctionSupport makes.
        MultiCut = new ButtonCommand("MultiCut", null) { Icon = IconEnum.SliceViewOpen, IsVisible = (ResourceManager.GetValue<int>("Product-OptionalFeatures", "Tomographic display (Mcut)", 0) == 1) };

        CancelMultiCut = new ButtonCommand("BackTo4D", null) { Icon = IconEnum.SliceViewClose };

        RotateReset = new ButtonCommand("RotateReset", null) { Icon = IconEnum.RotateReset };
        var ps = ServiceManager.Instance.GetService<IProbeService>();
        // Requires a probe service with ShowSaveButton set. UpdateControlState repeats this test
        // and also hides the button in replay.
        SavePreset = new ButtonCommand("SavePreset", null) { Icon = IconEnum.SavePreset, IsVisible = ps != null && ps.ShowSaveButton };

        // Every command button is routed to one handler, which tells them apart by reference to
        // the sender.
        BackToB.Executed += OnMyCommandExecuted;
        MultiCut.Executed += OnMyCommandExecuted;
        CancelMultiCut.Executed += OnMyCommandExecuted;
        RotateReset.Executed += OnMyCommandExecuted;
        SavePreset.Executed += OnMyCommandExecuted;

        IsShowBottomKeys = true;

        VocalView = new ButtonCommand("VocalView", null) { Icon = IconEnum.SmartVolumeCalc };
        VocalView.Executed += OnMyCommandExecuted;
        // Shown only when its optional-feature flag is 1.
        VocalView.IsVisible = Is3DSubFunctionSupport("Smart 3D Volume Calculation");

        // Its visibility is set later, in UpdateControlState, from whether the state is Vocal.
        CancelVocal = new ButtonCommand("CancelVocal", null) { Icon = IconEnum.SliceViewClose, Description = "BackTo3D" };
        CancelVocal.Executed += OnMyCommandExecuted;

        VocalViewModel = new VocalViewModel(this);
    }

    #region OptionalFeatures
    /// <summary>
    /// True only when the setting is exactly 1. A value of 2, or the default of 0, gives false.
    /// </summary>
    protected bool Is3DSubFunctionSupport(string name)
    {
        return 1 == (ResourceManager.GetValue<int>("Product-OptionalFeatures", name, 0));
    }
    #endregion


    /// <summary>
    /// Each handler is called once right after subscribing, so the panel matches the mode's current
    /// state without waiting for the first event. If the mode is not 4D, nothing is subscribed and
    /// VocalViewModel is not initialized.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        var m = FourDMode;
        if (m != null)
        {
            m.FourDStateChanged += OnFourDStateChanged;
            OnFourDStateChanged(m, EventArgs.Empty);

            m.Parameters.GetItem(PV.FlowType).ValueChanged += OnDisplayFormatChanged;
            OnDisplayFormatChanged(this, EventArgs.Empty);

            VocalViewModel.Initialize();
        }
    }

    /// <summary>
    /// Acts only when a cursor service exists and the cursor is hidden. It then executes the
    /// hard-keyboard Cursor action with the value 0.
    /// </summary>
    protected void ForceShowCursor()
    {
        ICursorService cursorService = ServiceManager.Instance.GetService<ICursorService>();
        if (cursorService != null && !cursorService.ShowCursor)
        {
            IHardkeyboardService keyboardservice = ServiceManager.Instance.GetService<IHardkeyboardService>();
            keyboardservice.ExecuteAction(ManagedParamIds.Cursor, 0);
        }
    }

    /// <summary>
    /// The rotation deltas are ignored when the current mode is not 4D.
    /// </summary>
    public void TouchRotate(TouchState touchState, double dx, double dy)
    {
        if (FourDMode != null)
        {
            FourDMode.TouchRotate(touchState, dx, dy);
        }
    }

    /// <summary>
    /// Handles FlowType value changes. It is also called once from OnInitialized.
    /// </summary>
    void OnDisplayFormatChanged(object sender, EventArgs e)
    {
        if (FourDMode != null)
        {
            UpdateImageReferenceVisibility();
        }
    }
    /// <summary>
    /// Virtual hook called from OnDisplayFormatChanged. Derived panels override it to act on the
    /// current FlowType parameter.
    /// </summary>
    protected virtual void UpdateImageReferenceVisibility()
    {
        var fmt = Mode.Parameters.GetItem<StringParameter>(PV.FlowType);
    }

    /// <summary>
    /// Detaches from oldMode, the mode the handlers were attached to in OnInitialized, so its
    /// events no longer reach this panel. VocalViewModel is released first.
    /// </summary>
    protected override void OnUninitialized(IMode oldMode)
    {
        VocalViewModel.Uninitialize(oldMode);

        var l = oldMode as Tissue4DModeBase;
        if (l != null)
        {
            l.FourDStateChanged -= OnFourDStateChanged;
            l.Parameters.GetItem(PV.FlowType).ValueChanged -= OnDisplayFormatChanged;
        }
    }

    /// <summary>
    /// Re-enables the panel whenever mode visibility changes, then refreshes Description.
    /// </summary>
    protected override void OnModeVisibleChanged(object sender, EventArgs e)
    {
        IsEnabled = true;

        if (FourDMode != null)
        {
            bool bRemove = false;
            // A missing ModeRecord leaves the flag false, so the plain display name is used.
            if (FourDMode.ModeRecord != null)
            {
                bRemove = FourDMode.ModeRecord.GetParameter<bool>(ParamCategoryEnum.Normal, RecordParams.VrdPreImage);
            }

            // When VrdPreImage is set, the display name gets a C prefix; for example, a display
            // name of 4D becomes C4D.
            Description = bRemove ? string.Format("C{0}", FourDMode.Meta.DisplayName) : FourDMode.Meta.DisplayName;
        }
    }

    /// <summary>
    /// The names given here are the keys the getters look up in Paras. Entries given an Adapter
    /// take their values through it, and the others are handled by default.
    /// </summary>
    protected override IList<NamedViewModelBase> PreLoadParameters()
    {
        List<NamedViewModelBase> parameters = new List<NamedViewModelBase>
        {
           new BoolViewModel("ContinuePlayback"){ Icon = IconEnum.ContinuePlayback4D, Description="ContinuePlayback4D" },
           new ChoicesViewModel("DisplayFormat",false),
           new UpDownViewModel("MCutDisplayFormat"){Description="SliceNumber"},
           new ChoicesViewModel("ImageReference",false){ },
           new ChoicesViewModel("ROIShape",false){ },

           new ChoicesViewModel("RenderMap",false){},
           new ChoicesViewModel("RenderOritination",false){Description="RenderView"},
           
           new ChoicesViewModel("RotationDirection",false){},
           new UpDownViewModel("RotationAngle"){   },

           new UpDownViewModel("MovementStep"){   },
           
           new UpDownViewModel("SliceNumber"){  },
           new UpDownViewModel("SlicePosition"){  },
           new UpDownViewModel("PrevNextSlice"){  },
           new UpDownViewModel("CutAngle"){  },
           new ChoicesViewModel("CutPlane",false),
           new UpDownViewModel("Interval"){   },

           new UpDownViewModel("VSpeckle"){   },//SR
           new UpDownViewModel("Quality"){   },
           new UpDownViewModel("Threshold"){Adapter = new ThresholdAdapter(RecordParams.StickThreshold) },
           new UpDownViewModel("Transparency"){Adapter=new TransparencyAndThresholdAdapter(RecordParams.StickTransparency)},
           new UpDownViewModel("Mix"){   },

           new UpDownViewModel("VolumeAngle"){   },
           new UpDownViewModel("PlaneSize"){   },
           new UpDownViewModel("Speed"){   },

           new ChoicesViewModel("ColorMap",false){Description="Color Map"},
           new ColorMapChoicesViewModel("BMap",this){Adapter = new ColorMapAdapter(PV.B_GrayVelocityMode),Description="Gray Map"},
           new ChoicesViewModel("BColorMapRend",false){Adapter=new ColorMapRenderAdapter(RecordParams.BColormapRnd),Description="3D Map"},
           new ChoicesViewModel("Render Resolution",false){ IsVisible = false},//分辨率
           new UpDownViewModel("Light Position"){IsVisible = false},
           new UpDownViewModel("Flip3D"){},

           new UpDownViewModel("TouchRotateSensitivity"){  },
           new UpDownViewModel("RefSlicePosition"),
           new ChoicesViewModel("ActiveCategory", false),

           Roi.CurveBound, Roi.LockRoi, //锁定

           new BoolViewModel("EnableDepthMapping"){Adapter=new EnableDepthMappingAdapter(), Icon= IconEnum.OpacityMap},
           new UpDownViewModel("Smooth"){}
        };

        // Only the STIC panel swaps in a different adapter for ImageReference. The entry is found
        // by a name ending in ImageReference, and if none matches, nothing changes.
        if (this is D3STICModeViewModel)
        {
            var p = parameters.FirstOrDefault(x => x.Name.EndsWith("ImageReference"));
            if (p != null)
            {
                p.Adapter = new SticImageRefAdapter(RecordParams.ImageReference);
            }
        }

        // VocalViewModel adds its own entries to the same list before the list is returned.
        VocalViewModel.LoadParameters(parameters);

        return parameters;
    }

    /// <summary>
    /// Saves the active application's parameters after a yes/no confirmation. Nothing happens if
    /// there is no message box service, the answer is No, or there is no active slot or
    /// application.
    /// </summary>
    private void SaveUiParameters()
    {
        var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
        if (messageBoxService == null)
        {
            return;
        }

        string title = TranslateHelper.Translate("Warning");
        string message = TranslateHelper.Translate("ConfirmSave");
        var result = messageBoxService.ShowMessageBox(title, message, MessageBoxButtonEnum.YesNo);
        if (result == MessageBoxResultExtend.Yes)
        {
            IProbeManager pm = ServiceManager.Instance.GetService<IProbeManager>();
            Alsaren.Models.Base.ProbeAndApplications.IProbeSlot slot = pm.ActiveSlot;
            if (slot != null)
            {
                Alsaren.Models.Base.ProbeAndApplications.ApplicationInfo app = slot.Application;
                if (app != null)
                {
                    // An application with an empty OriginalId is treated as generic, and an empty
                    // string is passed in place of its original id.
                    bool isGenericApplication = string.IsNullOrEmpty(app.OriginalId);
                    IParametersService svr = ServiceManager.Instance.GetService<IParametersService>();
                    ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                    // A missing setting, or one that is not a BoolParameter, counts as advanced
                    // mode off.
                    var advancedParamsMode = systemSettingManager.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
                    var advancedMode = advancedParamsMode != null && advancedParamsMode.Value;

                    ISimpleUIParametersService simpleService = svr as ISimpleUIParametersService;
                    // In advanced mode, when the parameters service is the simple-UI service, the
                    // save goes through its AdvancedService instead.
                    if (simpleService != null && advancedMode)
                    {
                        svr = simpleService.AdvancedService;
                    }
                    if (svr != null)
                    {
                        svr.SaveApplicationParameters(new ParamsApplicationContext(app.Id, isGenericApplication ? string.Empty : app.OriginalId));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Has the same effect as the RotateReset button, but is callable from outside.
    /// </summary>
    public void RevertRotateAngle()
    {
        var fourDMode = this.Mode as Tissue4DModeBase;
        if (fourDMode != null)
        {
            fourDMode.ResetRotate();
        }
    }
    /// <summary>
    /// Deactivation does nothing here. Activation of a live, non-replay mode moves the mode to
    /// Pre3D and then unfreezes it if it is frozen.
    /// </summary>
    protected override void OnIsActiveChanged(EventArgs e)
    {
        base.OnIsActiveChanged(e);

        var model = FourDMode;
        if (model != null)
        {
            if (IsActive && !IsReplay)
            {
                model.GoToPre3D();

                // 自动解冻
                ILiveVisual liveVisual = model.Visual as ILiveVisual;
                if (liveVisual != null && liveVisual.Freezed)
                {
                    // The unfreeze is queued on the main dispatcher at Input priority, so it runs
                    // later rather than inside this call.
                    ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => liveVisual.Freezed = false));
                }
            }
        }
    }

	/// <summary>
	/// Does nothing for any button when the current mode is not 4D.
	/// </summary>
	protected virtual void OnMyCommandExecuted(object sender, EventArgs e)
	{
		if (FourDMode==null)
			return;
		
		if (sender == BackToB)
		{
			((FourDModesContainer)Parent).BackToB();
		}
		else if (sender == RotateReset)
		{
			FourDMode.ResetRotate();
		}
		else if (sender == SavePreset)
		{
			SaveUiParameters();
		}
		else if (sender == VocalView)
		{
            // With image reference D, a warning is shown and the Vocal state is not entered.
            ReferenceAreaEnum imageReference = (ReferenceAreaEnum)ActiveImageReference.Index;
            if (imageReference == ReferenceAreaEnum.D)
            {
                var messageService = ServiceManager.Instance.GetService<IMessageBoxService>();
                messageService.ShowMessageBox("Warning", "VocalMessage3DForVocal", MessageBoxButtonEnum.OK);
            }
            else
            {
            	// Otherwise the cursor is forced visible and the histogram unchecked before moving
            	// the Vocal function to Vocaling.
            	ForceShowCursor();

                VocalViewModel.ShowHistogram.IsChecked = false;
                FourDMode.VocalFunction.GoToNext(VocalStatus.Vocaling);
            }
		}
		else if (sender == CancelVocal)
		{
			// CancelVocal returns the Vocal function to its Normal status.
			FourDMode.VocalFunction.GoToNext(VocalStatus.Normal);
		}
	}

    /// <summary>
    /// None when there is no 4D mode, so state comparisons elsewhere fall through to their
    /// non-matching branches.
    /// </summary>
    public BaseState FourDState
    {
        get
        {
            return FourDMode != null ? FourDMode.FourDState : ThreeDModeStates.None;
        }
    }

    /// <summary>
    /// FourDState is raised last, after the bottom keys and control visibility have been updated
    /// for the new state.
    /// </summary>
    protected virtual void OnFourDStateChanged(object sender, EventArgs e)
    {
		OnPanelStateChanged();
        UpdateBottomKeys();
        UpdateControlState();

        RaisePropertyChanged(() => FourDState);
    }

    public ButtonCommand BackToB { get; private set; }

    /// <summary>
    /// When the panel is already active, OnIsActiveChanged is called directly so the Pre3D and
    /// unfreeze steps run again.
    /// </summary>
    public void ForceActive()
    {
        if (!IsActive)
        {
            IsActive = true;
        }
        else
        {
            OnIsActiveChanged(EventArgs.Empty);
        }
    }

    public ButtonCommand RotateReset { get; private set; }

    public ButtonCommand SavePreset { get; private set; }

    public UpDownViewModel TouchRotateSensitivity { get { return (UpDownViewModel)Paras["TouchRotateSensitivity"]; } }
    /// <summary>
    /// These have protected setters so derived panels can assign them.
    /// </summary>
    public TouchRotateViewModel TouchRotateViewModel { get; protected set; }
    public ButtonCommand TouchRotateBackToPrevious { get; protected set; }
    public HQLightViewModel HQLightViewModel { get; protected set; }


    /// <summary>
    /// Recomputes visibility from the replay flag and FourDState. For example, in Live4D the
    /// VolumeAngle, Quality and SR controls are shown, and in Pre3D the EnableDepthMapping and
    /// Smooth controls are hidden.
    /// </summary>
    public override void UpdateControlState()
    {
        base.UpdateControlState();
        var ps = ServiceManager.Instance.GetService<IProbeService>();
        SavePreset.IsVisible = !IsReplay && ps != null && ps.ShowSaveButton;
        StringParameter curCategory = null;
        if (Mode != null)
        {
            curCategory = Mode.Parameters.TryGetItem(RecordParams.RecordCategory) as StringParameter;
        }

        // Shown only outside replay when the record category exists and has text. An empty
        // category string hides it.
        ActiveCategory.IsVisible = curCategory != null && !string.IsNullOrEmpty(curCategory.GetAsString()) && !IsReplay;

        #region Vocal

        CancelVocal.IsVisible = FourDState == ThreeDModeStates.Vocal;

        #endregion

        // Volume rendering controls appear only in the Pre4D and Live4D states.
        var isVr = FourDState == FourDModeStates.Pre4D || FourDState == FourDModeStates.Live4D;
        VolumeAngle.IsVisible = isVr;
        Quality.IsVisible = isVr;
        // This also requires the entry to be enabled, which its adapter may control.
        EnableDepthMapping.IsVisible = EnableDepthMapping.IsEnabled
            && FourDState != ThreeDModeStates.Pre3D;
        Smooth.IsVisible = FourDState != ThreeDModeStates.Pre3D;

        SR.IsVisible = isVr;

        // Shown only in these five states: Render3D, Live4D, Render4D, Render34DLoaded and
        // MprStic.
        RefSlicePosition.IsVisible = FourDState == ThreeDModeStates.Render3D
            || FourDState == FourDModeStates.Live4D
            || FourDState == FourDModeStates.Render4D
            || FourDState == FourDModeStates.Render34DLoaded
            || FourDState == SticModeStates.MprStic;

        // These two are hidden on every state change, whatever the state.
        MoveStep.IsVisible = false;
        RotationAngle.IsVisible = false; 
    }
}
}
