/*
 * Drives the side panel of the STIC 3D/4D mode, switching controls, shown state and bottom keys
 * between three display formats: render, cut and multicut. PreLoadParameters registers the STIC
 * parameters under string keys, and the typed properties read them back from Paras by those same
 * keys. Once parameters load, the two display-format items feed
 * SticDisplayFormatSelectItemChanged. That handler reads the format, picks a state, updates
 * control visibility and pushes the state to the active STIC mode. It then refreshes the
 * image-reference adapter and the bottom keys. Lifecycle overrides attach and detach the
 * touch-rotate and HQ-light helpers.
 */
namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    //using Alsaren.Infrastructure.Mediators;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    //using Alsaren.Models.AdditionalFeatures.Features;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Models.FourDMode;
    //using Alsaren.Presentation.Resources;
    using Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters;
    //using Alsaren.Presentation.ViewModels.TouchPanel.ViewModels;

    /// <summary>
    /// The ViewModel of STIC mode, and activate it will show the STIC side panel setting.
    /// </summary>
    public class D3STICModeViewModel : D3ModeViewModelBase
    {
        #region Field 

        /// <summary>
        /// The state of the current display format.
        /// </summary>
        private BaseState _currentState;

        #endregion

        #region Property

        /// <summary>
        /// Gets or sets a value indicating whether the render display format is selected.
        /// </summary>
        public bool IsSticRender { get; set; }

        /// <summary>
        /// Gets a value indicating whether this ViewModel is ROI editor show
        /// </summary>
        public bool IsRoiEditorShow { get; set; }

        public DualBoolViewModel SticDisplayFormat
        {
            // The key must match the name given to the DualBoolViewModel in PreLoadParameters; a
            // renamed key on either side breaks this lookup.
            get { return (DualBoolViewModel)Paras["STICDispFormat"]; }
        }

        /// <summary>
        /// Gets the up.
        /// </summary>
        /// <value>
        /// The up.
        /// </value>
        public UpDownViewModel UpDown
        {
            // This and the following STIC accessors depend on the names added in PreLoadParameters
            // in the same way.
            get { return (UpDownViewModel)Paras["STICUpDown"]; }
        }

        /// <summary>
        /// Gets the left right.
        /// </summary>
        /// <value>
        /// The left right.
        /// </value>
        public UpDownViewModel LeftRight
        {
            get { return (UpDownViewModel)Paras["STICLeftRight"]; }
        }

        /// <summary>
        /// Gets the front back.
        /// </summary>
        /// <value>
        /// The front back.
        /// </value>
        public UpDownViewModel FrontBack
        {
            get { return (UpDownViewModel)Paras["STICFrontBack"]; }
        }

        /// <summary>
        /// Gets the STIC acq time.
        /// </summary>
        /// <value>
        /// The STIC acq time.
        /// </value>
        public UpDownViewModel STICAcqTime
        {
            get
            {
                return (UpDownViewModel)Paras["STICAcqTime"];
            }
        }

        /// <summary>
        /// Gets the MPR reference slice.
        /// </summary>
        /// <value>
        /// The MPR reference slice.
        /// </value>
        public ChoicesViewModel MPRRefSlice
        {
            get { return (ChoicesViewModel)Paras["MPRRefSlice"]; }
        }

        #endregion

        #region Constructors and Destructors 

        /// <summary>
        /// Initializes a new instance of the <see cref="D3STICModeViewModel"/> class.
        /// </summary>
        /// <param name="rootViewModel">The root ViewModel of side panel's viewModel.</param>
        public D3STICModeViewModel(FourDModesContainer rootViewModel)
            : base(rootViewModel, N.STIC)
        {
            // The base class receives N.STIC as the mode identifier; the helpers created below are
            // used by the initialize, uninitialize and activation overrides.
            this.OverrideContinuePlaybackDescription = false;
            this.StartEnd.Description = "StartStic";

            // Both helpers exist from construction on, so the lifecycle overrides can call them
            // without creating them first.
            this.TouchRotateViewModel = new TouchRotateViewModel(this);
            this.HQLightViewModel = new HQLightViewModel(this, "HQ3D");
        }

        #endregion

        #region Methods 

        /// <summary>
        /// Called when the parameters are loaded.
        /// </summary>
        protected override void OnParametersLoaded()
        {
            // The generic display format from the base class is hidden in favour of the
            // STIC-specific two-item selector.
            this.DisplayFormat.IsVisible = false;
            this.SticDisplayFormat.IsVisible = true;

            // Each item raises its own checked-change event, so both are subscribed; they share
            // one handler because it reads the adapter index rather than the sender.
            this.SticDisplayFormat.ItemA.IsCheckedChanged += this.SticDisplayFormatSelectItemChanged;
            this.SticDisplayFormat.ItemB.IsCheckedChanged += this.SticDisplayFormatSelectItemChanged;
            // The handler ignores its arguments, so it is called directly with nulls to apply the
            // initial format before any user change.
            SticDisplayFormatSelectItemChanged(null, null);
        }

        /// <summary>
        /// Called when [initialized].
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            // The cast gives null when the mode is not a Tissue4DModeBase, and the HQ-light helper
            // then has no mode.
            this.HQLightViewModel.Mode = this.Mode as Tissue4DModeBase;
            this.TouchRotateViewModel.Initialize();
        }

        protected override void OnUninitialized(Models.Base.Modes.IMode oldMode)
        {
            // Teardown calls the base first, then stops touch rotation and detaches the HQ light,
            // reversing OnInitialized.
            base.OnUninitialized(oldMode);
            this.TouchRotateViewModel.Uninitialize();
            this.HQLightViewModel.Mode = null;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Both helpers take the active flag from this ViewModel, so they are enabled and
            // disabled together with the panel.
            this.HQLightViewModel.IsActive = this.IsActive;
            this.TouchRotateViewModel.IsActive = this.IsActive;
        }

        /// <summary>
        /// Called when [4D state changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnFourDStateChanged(object sender, EventArgs e)
        {
            base.OnFourDStateChanged(sender, e);
            // The HQ-light helper is notified after the base has processed the state change.
            this.HQLightViewModel.OnTissue4DModeStateChanged();
        }

        /// <summary>
        /// Pres the load parameters.
        /// </summary>
        /// <returns></returns>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            // Base parameters come first; the STIC entries are appended so the base list stays
            // intact.
            IList<NamedViewModelBase> paras = base.PreLoadParameters();

            // RecordParams.TissueSTICRender and "STICRender" are handed to the DualBoolViewModel
            // together with the "STICDispFormat" key; item A shows the cuts icon and item B the
            // box icon.
            DualBoolViewModel displayModel = new DualBoolViewModel("STICDispFormat", RecordParams.TissueSTICRender, null,
                                                       "STICRender")
            {
                Description = "DisplayFormat"
            };
            displayModel.ItemA.Icon = IconEnum.Cuts;
            displayModel.ItemB.Icon = IconEnum.Box;
            paras.Add(displayModel);

            paras.Add(new UpDownViewModel("STICUpDown"));
            paras.Add(new UpDownViewModel("STICLeftRight"));
            paras.Add(new UpDownViewModel("STICFrontBack"));
            paras.Add(new UpDownViewModel("STICAcqTime"));
            // The MPR reference slice choice is created here but shown only in the cut format, by
            // UpdateControlsVisible.
            paras.Add(new ChoicesViewModel("MPRRefSlice", false) { Description = "ImageReference" });

            return paras;
        }

        /// <summary>
        /// Gets the stic display format.
        /// </summary>
        /// <returns></returns>
        private SticDisplayFormatEnum GetSticDisplayFormat()
        {
            // Render is the fallback when the current mode is not a TissueSTICMode, so a non-STIC
            // mode always behaves as render.
            SticDisplayFormatEnum displayFormat = SticDisplayFormatEnum.Render;

            if (this.Mode is TissueSTICMode)
            {
                try
                {
                    // The adapter index is cast straight to the enum, so the enum's numeric values
                    // must follow the order of the adapter's items.
                    displayFormat = (SticDisplayFormatEnum)this.SticDisplayFormat.Adapter.Index;
                }
                catch (Exception)
                {
                    // Any exception while reading the index also falls back to Render.
                    displayFormat = SticDisplayFormatEnum.Render;
                }
            }

            return displayFormat;
        }

        /// <summary>
        /// Called when the stic display format selection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void SticDisplayFormatSelectItemChanged(object sender, EventArgs eventArgs)
        {
            // The format is read from the adapter, not from the event arguments, so calls with
            // null arguments work.
            SticDisplayFormatEnum displayFormat = GetSticDisplayFormat();
            // Cut and multicut switch the HQ light off, while render keeps it; a format outside
            // these three cases leaves _currentState at its previous value.
            switch (displayFormat)
            {
                case SticDisplayFormatEnum.Cut:
                    this._currentState = SticModeStates.MprStic;
                    ResetHQLight();
                    break;
                case SticDisplayFormatEnum.Render:
                    this._currentState = SticModeStates.RenderStic;
                    break;
                case SticDisplayFormatEnum.Multicut:
                    ResetHQLight();
                    this._currentState = ThreeDModeStates.Multicut3D;
                    break;
            }

            // Visibility is set before the state is pushed, so the controls already match the
            // format that the mode receives.
            this.UpdateControlsVisible(displayFormat);

            // While still in Pre3D the chosen state is only stored; it is pushed to the active
            // STIC mode only after acquisition has left that state.
            if (FourDState != ThreeDModeStates.Pre3D)
                this.UpdateFourDState(this._currentState);

            // IsSticRender is an auto-property that raises nothing itself, so the change set in
            // UpdateControlsVisible is announced here.
            this.RaisePropertyChanged(() => this.IsSticRender);

            UpdateImageRefDisplay(this._currentState);
            // Bottom keys are rebuilt last because their layout depends on the format now in
            // force.
            UpdateBottomKeys();
        }

        private void ResetHQLight()
        {
            // The checked flag is written only when the light is on, so no change notification is
            // raised when it is already off.
            if (HQLightViewModel != null && HQLightViewModel.HQLightOn.IsChecked)
                HQLightViewModel.HQLightOn.IsChecked = false;
        }

        /// <summary>
        /// Updates the controls visible.
        /// </summary>
        /// <param name="displayFormat">The display format.</param>
        private void UpdateControlsVisible(SticDisplayFormatEnum displayFormat)
        {
            // Each branch sets the same thirteen controls, so switching formats leaves no
            // visibility from the previous format; a format outside the three cases changes
            // nothing.
            switch (displayFormat)
            {
                case SticDisplayFormatEnum.Cut:
                    {
                        this.RenderOritination.IsVisible = false;
                        this.Flip3D.IsVisible = false;
                        this.BColorMapRend.IsVisible = false;
                        // IsSticRender is written here without notification;
                        // SticDisplayFormatSelectItemChanged raises the property change
                        // afterwards.
                        this.IsSticRender = false;
                        this.SliceNumber.IsVisible = false;
                        this.Interval.IsVisible = false;
                        this.CutPlane.IsVisible = false;
                        this.ActiveImageReference.IsVisible = false;
                        this.RenderOritination.IsVisible = false;
                        this.MPRRefSlice.IsVisible = true;
                        this.RenderMode.IsVisible = false;
                        this.ColorRenderType.IsVisible = false;
                        this.Transparency.IsVisible = false;
                        this.Threshold.IsVisible = false;
                    }

                    break;
                case SticDisplayFormatEnum.Render:
                    {
                        this.RenderOritination.IsVisible = true;
                        this.Flip3D.IsVisible = true;
                        this.BColorMapRend.IsVisible = true;
                        this.IsSticRender = true;
                        this.SliceNumber.IsVisible = false;
                        this.Interval.IsVisible = false;
                        this.CutPlane.IsVisible = false;
                        this.ActiveImageReference.IsVisible = true;
                        this.RenderOritination.IsVisible = true;
                        this.MPRRefSlice.IsVisible = false;
                        this.RenderMode.IsVisible = true;
                        this.ColorRenderType.IsVisible = true;
                        this.Transparency.IsVisible = true;
                        this.Threshold.IsVisible = true;                        
                    }

                    break;
                case SticDisplayFormatEnum.Multicut:
                    {                        
                        this.Flip3D.IsVisible = false;
                        this.BColorMapRend.IsVisible = false;
                        this.IsSticRender = false;                        
                        this.ActiveImageReference.IsVisible = false;
                        this.RenderOritination.IsVisible = false;
                        this.SliceNumber.IsVisible = true;
                        this.Interval.IsVisible = true;
                        this.CutPlane.IsVisible = true;
                        this.MPRRefSlice.IsVisible = false;
                        this.RenderMode.IsVisible = false;
                        this.ColorRenderType.IsVisible = false;
                        this.Transparency.IsVisible = false;
                        this.Threshold.IsVisible = false;
                    }

                    break;
            }
        }

        public override void UpdateControlState()
        {
            // Format-based visibility is applied first, then the base pass runs, then the
            // state-based visibility below is set.
            this.UpdateControlsVisible(this.GetSticDisplayFormat());

            base.UpdateControlState();

            // Playback controls appear in any of the three viewing states, and always during
            // replay regardless of state.
            bool canVolumeByVolume = FourDState == SticModeStates.RenderStic ||
                                     FourDState == SticModeStates.MprStic ||
                                     FourDState == ThreeDModeStates.Multicut3D || IsReplay;

            this.VolumeByVolume.IsVisible = canVolumeByVolume;
            this.ContinuePlayback.IsVisible = canVolumeByVolume;
            this.RotateReset.IsVisible = canVolumeByVolume;
            // The start/end key appears only in PreStic, and the acquisition-time control only in
            // Pre3D; neither appears during replay.
            this.StartEnd.IsVisible = FourDState == SticModeStates.PreStic && !IsReplay;
            this.STICAcqTime.IsVisible = this.FourDState == ThreeDModeStates.Pre3D && !IsReplay;

            // Move step and rotation angle are always hidden in this mode.
            this.MoveStep.IsVisible = false;
            this.RotationAngle.IsVisible = false;
        }

        private void UpdateImageRefDisplay(BaseState state)
        {
            // Only a SticImageRefAdapter is updated; any other adapter type, or a null adapter, is
            // skipped.
            SticImageRefAdapter dualBoolViewModel = this.ActiveImageReference.Adapter as SticImageRefAdapter;
            if (dualBoolViewModel != null)
            {
                dualBoolViewModel.UpdateUIDisplay(state);
            }
        }

        private void UpdateFourDState(BaseState state)
        {
            // The probe manager is obtained through the ServiceManager singleton to reach the
            // visual currently being scanned.
            var p = ServiceManager.Instance.GetService<IProbeManager>();

            if (p.ScanImage.ActiveVisual != null)
            {
                IVisual visual = p.ScanImage.ActiveVisual;
                // Only an active TissueSTICMode receives the state; a null visual or any other
                // active mode leaves everything unchanged.
                var m = visual.ActiveMode as TissueSTICMode;
                if (m != null)
                {
                    m.UpdateSelectedSticState(state);
                }
            }
        }

        /// <summary>
        /// Updates the bottom keys.
        /// </summary>
        public override void UpdateBottomKeys()
        {
            // The list is cleared first, so while ThreeDMode is null or the state is InProgress3D
            // the bottom row stays empty with no padding.
            this.BottomKeys.Clear();

            if (ThreeDMode != null && FourDState != ThreeDModeStates.InProgress3D)
            {
                if (FourDState == ThreeDModeStates.Pre3D)
                {
                    // In Pre3D the row holds SR, two format-dependent slots, volume angle and
                    // acquisition time, which is five entries padded to six.
                    this.BottomKeys.Add(this.SR);

                    switch (this.GetSticDisplayFormat())
                    {
                        case SticDisplayFormatEnum.Render:
                            {
                                // The specific perspective render modes do not use threshold and
                                // transparency, so nulls keep those two positions empty.
                                if (IsSpecificPerspectiveRenderModesSelected())
                                {
                                    this.BottomKeys.Add(null);
                                    this.BottomKeys.Add(null);
                                }
                                else
                                {
                                    this.BottomKeys.Add(this.Threshold);
                                    this.BottomKeys.Add(this.Transparency);
                                }
                            }

                            break;
                        case SticDisplayFormatEnum.Cut:
                            // Null entries are empty slots that keep the following keys in the
                            // same positions.
                            this.BottomKeys.Add(null);
                            this.BottomKeys.Add(null);
                            break;
                        case SticDisplayFormatEnum.Multicut:
                            this.BottomKeys.Add(null);
                            this.BottomKeys.Add(this.Interval);

                            break;
                    }

                    this.BottomKeys.Add(this.VolumeAngle);
                    this.BottomKeys.Add(this.STICAcqTime);
                }
                else if (ThreeDMode.FourDState == ThreeDModeStates.Render3D ||
                         ThreeDMode.FourDState == FourDModeStates.Render34DLoaded)
                {
                    this.BottomKeys.Add(this.VolumeByVolume);

                    if (IsSpecificPerspectiveRenderModesSelected())
                    {
                        this.BottomKeys.Add(null);
                        this.BottomKeys.Add(null);
                    }
                    else
                    {
                        this.BottomKeys.Add(this.Threshold);
                        this.BottomKeys.Add(this.Transparency);
                    }

                    this.BottomKeys.Add(null);
                    this.BottomKeys.Add(null);
                    this.BottomKeys.Add(this.Smooth);
                }
                else if (FourDState == SticModeStates.MprStic)
                {
                    // The MPR STIC row keeps volume-by-volume in the first slot and smooth in the
                    // sixth, with four empty slots between.
                    this.BottomKeys.Add(this.VolumeByVolume);
                    this.BottomKeys.Add(null);
                    this.BottomKeys.Add(null);
                    this.BottomKeys.Add(null);
                    this.BottomKeys.Add(null);
                    this.BottomKeys.Add(this.Smooth);
                }
                else if (FourDState == ThreeDModeStates.Multicut3D)
                {
                    // Multicut adds three keys, which the padding loop below fills up to six.
                    this.BottomKeys.Add(this.VolumeByVolume);
                    this.BottomKeys.Add(this.PrevNextSlice);
                    this.BottomKeys.Add(this.Interval);
                }
                else if (FourDState == FourDModeStates.Pre34DLoaded)
                {
                    // The replay row copies the visual's replay commands in order; if there are
                    // more than six, they are all kept and no padding is added.
                    foreach (var btn in Parent.Visual.ImageRePlayCommands)
                    {
                        this.BottomKeys.Add(btn);
                    }
                }

                // Padding with nulls keeps at least six entries. Example: multicut adds three
                // keys, so index runs from 3 to 5 and adds three nulls, and an unmatched state
                // pads an empty list to six nulls.
                for (int index = this.BottomKeys.Count; index < 6; index++)
                {
                    this.BottomKeys.Add(null);
                }
            }
        }

        #endregion
    }
}
