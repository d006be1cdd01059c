/*
 * Drives the touch-panel controls for the tissue imaging mode. PreLoadParameters creates the named
 * parameter view models, and the typed properties fetch them back from Paras or from
 * Parent.Funtions by the same string keys. UpdateControlState reads the probe manager's active
 * visual and probe state and sets each control's visibility. It reruns whenever TissueTView or
 * PanoramicView is toggled. UpdateBottomKeys picks the bottom-key set for the current panel
 * layout, and the CBI command switches the visual into an available ICBI mode.
 */
using Alsaren.Models.SpecificImpl.Probes;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters;
using System;
namespace Alsaren.Modules.TouchPanelModule.ModeViewModels {
    /// <summary>
    /// Each property below casts a keyed entry to a fixed type, so a key or type changed in
    /// PreLoadParameters or in Parent.Funtions must be changed here too, or the property breaks.
    /// </summary>
    public class TissueViewModel : ModeViewModelBase {
        /// <summary>
        /// Created lazily by CBI and reused, so the visibility set in UpdateControlState persists
        /// on the one instance.
        /// </summary>
        private CommandBase _cbiCommand;
        public UpDownViewModel Biospy {
            get { return (UpDownViewModel) Parent.Funtions["Biopsy"]; }
        }
        public BoolViewModel CenterLine {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (BoolViewModel) Parent.Funtions["CenterLine"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }
        public ColorMapChoicesViewModel ColorMap {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (ColorMapChoicesViewModel) Paras["Map"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel VFusion {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["VFusion"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel DynamicRange {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["DynamicRange"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel VSharpen {
            get { return (UpDownViewModel)Paras["VSharpen"]; }
        }

        public UpDownViewModel FocusNumber {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["Focus"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel FocusPosition {
            get { return (UpDownViewModel)Paras["FocusPosition"]; }
        }

        public UpDownViewModel FocusWidth {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["FocusWidth"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel Persistence {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["Persistence"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel Frequency {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["Frequency"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public BoolViewModel FullScreenZoom {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (BoolViewModel) Parent.Funtions["FullScreen"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel ImageAngle {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["ImageAngle"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public BoolViewModel LateralReverse {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (BoolViewModel)Paras["Format(L/R)"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel LineDensity {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["LineDensity"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel PowerOutput {
            // ReSharper disable UnusedMember.Global
            get { return (UpDownViewModel)Paras["AcousticPower"]; }
            // ReSharper restore UnusedMember.Global
        }

        public UpDownViewModel GrayFilter {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["GrayFilter"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel Smooth {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["Smooth"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel VSpeckle {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["VSpeckle"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel Suppression {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["Suppression"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public BoolViewModel VerticalReverse {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (BoolViewModel)Paras["Format(U/D)"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public BoolViewModel TissueTView {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (BoolViewModel)Parent.Funtions["TissueTView"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        /// <summary>
        /// Unlike WideView, which reads the same "pView" key through the indexer and a hard cast,
        /// this yields null when the entry is absent or not a BoolViewModel; callers check for null
        /// before using it.
        /// </summary>
        public BoolViewModel PanoramicView {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return Parent.Funtions.TryGetFuntions("pView") as BoolViewModel; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public BoolViewModel FlowTView {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (BoolViewModel)Parent.Funtions["FlowTView"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public BoolViewModel VTissue {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (BoolViewModel)Paras["VTissue"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public BoolViewModel WideView {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (BoolViewModel)Parent.Funtions["pView"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public BoolViewModel AutoFrequencyEnabled {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (BoolViewModel)Paras["AutoFrequencyEnabled"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        public UpDownViewModel NearFieldFocus
        {
            get { return (UpDownViewModel)Paras["NearFieldFocus"]; }
        }

        public UpDownViewModel EdgeEnhance
        {
            get { return (UpDownViewModel)Paras["EdgeEnhance"]; }
        }

        public CommandBase CBI {
            get {
                // Starts hidden; UpdateControlState sets its visibility from the contrast-imaging
                // feature flag and the available modes.
                return _cbiCommand ?? (_cbiCommand = new ButtonCommand("CBIMode", OnCBICommandExecuted, OnCBICanExecuteCommand) { Icon = IconEnum.HARMONIC ,IsVisible = false});
            }
        }

        public UpDownViewModel TI
        {
            // ReSharper disable ArrangeStaticMemberQualifier
            get { return (UpDownViewModel)Paras["TI"]; }
            // ReSharper restore ArrangeStaticMemberQualifier
        }

        /// <summary>
        /// Only this constructor marks the tab active and subscribes to the view toggles; derived
        /// types using the protected constructor get neither.
        /// </summary>
        public TissueViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "Tissue") {
            IsActive = true;
            IsVisible = true;
            // Both toggles feed visibility rules (VFusion through IsConvexTissueTViewOn,
            // Persistence through PanoramicView), so changing either reruns UpdateControlState.
            if (TissueTView != null)
            {
                TissueTView.IsCheckedChanged += OnFunctionStateChanged;
            }
            if (PanoramicView != null)
            {
                PanoramicView.IsCheckedChanged += OnFunctionStateChanged;
            }
        }

        protected TissueViewModel(ModesContainer rootViewModel, string name) : base(rootViewModel, name) {
            IsVisible = true;
        }

        protected override IList<NamedViewModelBase> PreLoadParameters() {
            // Names here are the lookup keys used by the properties above; adapters bind some
            // entries to RecordParams values or to frequency and auto-frequency handling.
            var paras = new List<NamedViewModelBase> {
                 new UpDownViewModel("VFusion"),
                 new UpDownViewModel("DynamicRange"),
                 new UpDownViewModel("VSharpen"),
                 new ColorMapChoicesViewModel("Map", this) {
                     Adapter = new ColorMapAdapter(RecordParams.TissueColorMap)
                 },
                 new UpDownViewModel("Focus") {
                     Adapter=new VFusionAdapter(RecordParams.FocusNumber)
                 },
                 new UpDownViewModel("FocusPosition"),
                 new UpDownViewModel("FocusWidth") {
                     Adapter=new VFusionAdapter(RecordParams.FocusWidth)
                 },
                  new UpDownViewModel("Persistence") {
                     Adapter=new VFusionAdapter(RecordParams.Persistence)
                 },
                  new UpDownViewModel("Frequency") {
                     Adapter=new FrequencyAdapter()
                 },
                 new UpDownViewModel("ImageAngle") {
                     Adapter =
                         new ImageAngleAdapter(RecordParams.TissueImageAngle)
                 },
                 new BoolViewModel("Format(L/R)") {Icon = IconEnum.LEFTRIGHT_FORMAT, Description = "Format(L/R)"},
                 new UpDownViewModel("LineDensity") {
                     Adapter=new VFusionAdapter(RecordParams.LineDensity)
                 },
                 new UpDownViewModel("AcousticPower"),
                 new UpDownViewModel("GrayFilter"),
                 new UpDownViewModel("Smooth"),
                 new UpDownViewModel("VSpeckle") {
                     Adapter = new VSpeckle2Adapter(RecordParams.TissueVSpeckle)
                 },
                 new UpDownViewModel("Suppression"),
         new BoolViewModel("Format(U/D)") {Icon = IconEnum.UPDOWN_FORMAT, Description = "Format(U/D)"},
                 new BoolViewModel("AutoFrequencyEnabled") {
                     Adapter = new AutoFrequencyAdapter(RecordParams.AutoFrequencyEnabled, ModeTypeEnum.Tissue),
                     Icon = IconEnum.DUALVISUALFREQ
                 },
                 new UpDownViewModel("NearFieldFocus"),
                 new UpDownViewModel("EdgeEnhance"),
                 new UpDownViewModel("TI") {
                     Adapter = new ThermicIndexAdapter(RecordParams.TissueThermalIndex)
                 }
            };
            // STC controls are added only when this feature value is exactly 1; 0 is passed as the
            // fallback value.
            var scanLineGainCompensation = ResourceManager.GetValue<int>("Product-OptionalFeatures", "Scanline Gain Compensation", 0);
            if (scanLineGainCompensation == 1)
            {
                paras.Add(new STCViewModel());
            }
            // VTissue is always added but starts hidden; UpdateControlState decides whether it
            // shows.
            var vTissue = new BoolViewModel("VTissue") {Icon = IconEnum.TISSUE, IsVisible = false};
            paras.Add(vTissue);
            return paras;
        }

        public override void UpdateBottomKeys()
        {
            // Clearing first means a NormalView value that matches neither case leaves the bottom
            // keys empty.
            BottomKeys.Clear();

            var extendCollctions = new List<NamedViewModelBase>();
            // Upper layouts place the visual's image replay commands first, followed by
            // DynamicRange and VSharpen. For example, VerUpper1B with two replay commands gives
            // four keys. Lower layouts get six fixed imaging keys instead.
            switch (NormalView)
            {
                case PanelViewModeEnum.VerUpper1B:
                case PanelViewModeEnum.VerUpper2B:
                    {
                        foreach (var paras in Parent.Visual.ImageRePlayCommands)
                        {
                            extendCollctions.Add(paras);
                        }
                        extendCollctions.Add(DynamicRange);
                        extendCollctions.Add(VSharpen);
                        break;
                    }
                case PanelViewModeEnum.VerLower1B:
                case PanelViewModeEnum.VerLower2B:
                    {
                        BottomKeys.Add(Frequency);
                        BottomKeys.Add(FocusPosition);
                        BottomKeys.Add(FocusNumber);
                        BottomKeys.Add(DynamicRange);
                        BottomKeys.Add(LineDensity);
                        BottomKeys.Add(VSharpen);
                        break;
                    }
            }
            BottomKeys.AddRange(extendCollctions);
        }

        public override void UpdateControlState() {
            // The base state is applied first, and the tissue rules below then override the
            // visibility of their own controls.
            base.UpdateControlState();
            # region Tissue

            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = probeManager.ScanImage;
            // Live means the active visual is the live one and that live visual is not frozen.
            // Viewing a stored visual, or freezing the live one, makes this false.
            var isLiveVisual = (scanImage.ActiveVisual == scanImage.LiveVisual) && !scanImage.LiveVisual.Freezed;
            var isTissueFreezeVisual = (scanImage.ActiveVisual.State == VisualStates.TissueFreeze);
            var isActiveVisualProbeNotEmpty = probeManager.ActiveVisualProbe != null;
            var isSectorProbe = !isActiveVisualProbeNotEmpty || !(probeManager.ActiveVisualProbe is SectorProbe);
            var probe = probeManager.ActiveVisualProbe as LinearProbe;
            UpDownViewModel edgeEnhance = EdgeEnhance;
            UpDownViewModel powerOutput = PowerOutput;
            // Frequency, LineDensity, PowerOutput and EdgeEnhance share one rule: a probe is
            // present, the view is live, and the state is not TissueFreeze.
            Frequency.IsVisible = LineDensity.IsVisible = isActiveVisualProbeNotEmpty && isLiveVisual && !isTissueFreezeVisual;
            powerOutput.IsVisible = edgeEnhance.IsVisible = Frequency.IsVisible;
            // Persistence also stays visible on a frozen active visual, so it can still be
            // adjusted after freeze, but it hides while PanoramicView exists and is checked. For
            // example, with the live visual frozen, isLiveVisual is false, yet IsFreezed keeps
            // Persistence shown.
            Persistence.IsVisible = isActiveVisualProbeNotEmpty && ((isLiveVisual && (!isTissueFreezeVisual)) || scanImage.ActiveVisual.IsFreezed) && (PanoramicView == null || !PanoramicView.IsChecked);
            // The probe != null test hides ImageAngle for any LinearProbe, so it shows only for
            // other probe types in a live, non-TissueFreeze view.
            ImageAngle.IsVisible = isActiveVisualProbeNotEmpty && !(probe != null) && isLiveVisual && !isTissueFreezeVisual;
            var hasFlow = scanImage.ActiveVisual.Flow != null;
            UpDownViewModel focusWidth = FocusWidth;
            UpDownViewModel focusPosition = FocusPosition;
            // The four focus controls follow the Frequency rule and also hide while the active
            // visual has a Flow.
            FocusNumber.IsVisible = NearFieldFocus.IsVisible = isActiveVisualProbeNotEmpty && isLiveVisual && !isTissueFreezeVisual && !hasFlow;
            focusPosition.IsVisible = focusWidth.IsVisible = FocusNumber.IsVisible;
            // Runs after the shared rules so derived types can override the VFusion handling
            // without repeating them.
            UpdateSpecialControlState();

            #region More

            // The VTissue feature value must be exactly 1, with 0 as the fallback.
            var vTissueIsVisible = (1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "VTissue", 0));
            // The mode name must equal N.B, and a null Mode hides the control instead of failing.
            VTissue.IsVisible = vTissueIsVisible && (Mode != null && Mode.Name == N.B) && (!isTissueFreezeVisual);

            CommandBase commandBase = CBI;
            var isHasCBI = (1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "Contrast imaging", 0));
            // The CBI button needs the feature flag, a probe, and an N.CBI mode among the active
            // visual's available modes. OnCBICanExecuteCommand always allows execution, so this
            // visibility is the only gate.
            commandBase.IsVisible = isHasCBI && isActiveVisualProbeNotEmpty
                                    && scanImage.ActiveVisual.AvailableModes.Any(x => x.Name == N.CBI);
            #endregion
            #endregion
        }

        protected virtual void UpdateSpecialControlState() {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = probeManager.ScanImage;
            var isLiveVisual = (scanImage.ActiveVisual == scanImage.LiveVisual) && !scanImage.LiveVisual.Freezed;
            var isActiveVisualProbeNotEmpty = probeManager.ActiveVisualProbe != null;
            var isSectorProbe = !isActiveVisualProbeNotEmpty || !(probeManager.ActiveVisualProbe is SectorProbe);
            // VFusion shows only when a probe is present and is not a SectorProbe. The view must
            // be live, the visual must have no Doppler and no TissueTimeMotion, and TissueTView
            // must not be on with a convex probe.
            VFusion.IsVisible = isActiveVisualProbeNotEmpty && isSectorProbe && isLiveVisual && scanImage.ActiveVisual.Doppler == null && scanImage.ActiveVisual.TissueTimeMotion == null && !IsConvexTissueTViewOn();
        }

        protected override void ResetModeTab() {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            // With no working modes, the tissue tab is forced enabled, active and visible instead
            // of taking the base behaviour.
            if (probeManager.ScanImage.ActiveVisual.WorkingModes.Count == 0) {
                IsEnabled = true;
                IsActive = true;
                IsVisible = true;
            } else
                base.ResetModeTab();
        }

        protected override void OnModeVisibleChanged(object sender, System.EventArgs e) {
            // When there is no Mode, or the mode is not visible, the tab is forced enabled, active
            // and visible; otherwise the base handling applies.
            if (Mode == null || !Mode.Visible) {
                IsEnabled = true;
                IsActive = true;
                IsVisible = true;
            } else
                base.OnModeVisibleChanged(sender, e);
        }

        private void OnCBICommandExecuted(object arg) {
            // The first mode implementing ICBI is used; if none is available, the command does
            // nothing.
            var cbiMode = Mode.Visual.AvailableModes.FirstOrDefault(x => x is ICBI);
            if (cbiMode != null) {
                ((ICBI) cbiMode).PreviousTissue = Mode;
                // Switches the active image area to a single display format before the CBI mode is
                // shown.
                Mode.Visual.Manager.ScanImage.UpdateMultiDisplayFormat(MultiDisplayFormatEnum.Single, Mode.Visual.Manager.ScanImage.ActiveImageArea);
                cbiMode.Visible = true;
            }
        }

        private bool OnCBICanExecuteCommand(object arg) {
            return true;
        }

        private void OnFunctionStateChanged(object sender, EventArgs eventArgs)
        {
            // Recomputes every control, not only the toggled one, because several rules read both
            // toggles.
            UpdateControlState();
        }

        private bool IsConvexTissueTViewOn()
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var isConvexProbe = (probeManager.ActiveVisualProbe is ConvexProbe);
            // Returns true only for a ConvexProbe whose TissueTView exists, is visible and is
            // checked; a hidden or missing TissueTView counts as off.
            if (isConvexProbe && TissueTView != null && TissueTView.IsVisible)
            {
                return TissueTView.IsChecked;
            }
            return false;
        }
    }
}
