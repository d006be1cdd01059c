/*
 * The live 4D screen's view model. It builds render-mode and color parameters and trims their
 * options according to product optional-feature settings. Its buttons flip the bound mode's
 * Start4D and MultiCut4D flags. From the current FourDState it recomputes control visibility and a
 * bottom key row padded to six slots. _4dMode is bound in OnInitialized, and the command handler
 * and UpdateControlState work through it. Perspective and color-type selection changes rebuild the
 * key row, because the threshold and transparency slots depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.FourDMode;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Modules.FourD.View.Pre3DRoi;
using System.Windows.Threading;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.FourD.View.ModeViewModels {
    public class D4ModeViewModel : D4ModeVMBase {
        /// <summary>
        /// These texts become the StartEnd description in UpdateControlState. Subclasses such as
        /// the MCut view model replace them in their constructors.
        /// </summary>
        protected string Start4DText = "Start4D";
        protected string End4DText = "End4D";

        #region CommandController
        public ButtonCommand StartEnd { get; private set; }
        public CompositeChoicesViewModel RenderMode { get; private set; }
        /// <summary>
        /// These properties look up Paras on each access and cast directly, so a missing or
        /// differently typed entry fails at that point.
        /// </summary>
        public UpDownViewModel VolumeByVolume { get { return (UpDownViewModel)Paras["VolByVol"]; } }
        public UpDownViewModel StartVolume { get { return (UpDownViewModel)Paras["StartVolume"]; } }
        public UpDownViewModel EndVolume { get { return (UpDownViewModel)Paras["EndVolume"]; } }
        public ButtonCommand BackTo4D { get; private set; }
        public ButtonCommand TouchRotateBackToPrevious { get; protected set; }
        #endregion

        /// <summary>
        /// The default name is "RT3D". PreLoadParameters compares Name with N.RT3D to decide
        /// whether an ROI editor is added.
        /// </summary>
        public D4ModeViewModel(FourDModesContainer rootViewModel, string name = "RT3D")
            : base(rootViewModel, name) {
            HQLightViewModel = new HQLightViewModel(this, "HQ4D");
            TouchRotateViewModel = new TouchRotateViewModel(this);

            StartEnd = new ButtonCommand("Start4D") { Icon = IconEnum.Start4D };
            BackTo4D = new ButtonCommand("BackTo4D") { Icon = IconEnum.BackTo4D };
            StartEnd.Executed += OnMyCommandExecuted;
            BackTo4D.Executed += OnMyCommandExecuted;

            TouchRotateBackToPrevious = new ButtonCommand("TouchRotateBackToPrevious") { Icon = IconEnum.BackTo4D, Description = "BackTo4D" };

            // UpdateControlState also sets this to false, so the cancel button stays hidden in
            // this view model.
            CancelMultiCut.IsVisible = false;
        }

        protected override IList<NamedViewModelBase> PreLoadParameters() {
            // The three gray-map choices are grouped into the RenderMode composite. Only the
            // surface and perspective choices are added to the parameter list here; the mix choice
            // is reached only through RenderMode.
            var iSurface = new ChoicesViewModel("RenderGrayMaps_Surface", false) { Description = "Surface" };
            var iPerspective = new ChoicesViewModel("RenderGrayMaps_Perspective", false) { Description = "PerspectiveRender" };
            // Changing the perspective selection rebuilds the bottom keys, because
            // IsSpecificPerspectiveRenderModesSelected decides whether threshold and transparency
            // get slots.
            iPerspective.SelectItemChanged += RenderGrayMapsPerspectiveOnSelectItemChanged;
            var iMix = new ChoicesViewModel("RenderGrayMaps_Mix", false) { Description = "MixRender" };
            RenderMode = new CompositeChoicesViewModel("Render", new[] { iSurface, iPerspective, iMix }, true);

            var iColorRenderType = new ChoicesViewModel("ColorRenderType", false);
            iColorRenderType.SelectItemChanged += OnRenderTypeChanged;

            var list = base.PreLoadParameters();
            list.Add(iColorRenderType);
            list.Add(new UpDownViewModel("VolByVol") { Adapter = new VolByVolAdapter() });
            list.Add(new UpDownViewModel("StartVolume") { IsVisible = false });
            list.Add(new UpDownViewModel("EndVolume") { IsVisible = false });
            list.Add(iSurface);
            list.Add(iPerspective);

            // Only the RT3D name gets an ROI editor. OnInitialized and OnUninitialized look it up
            // with TryGetItem, so for other names they skip it.
            if (Name == N.RT3D) {
                list.Add(new EditRoiViewModel("RenderRoiEdit"));
            }

            return list;
        }

        private void RenderGrayMapsPerspectiveOnSelectItemChanged(object sender, EventArgs e) {
            UpdateBottomKeys();
        }

        private void OnRenderTypeChanged(object sender, EventArgs eventArgs) {
            // Changes are ignored while the color list is null or empty or nothing is selected,
            // which SelectedIndex -1 indicates.
            if (ColorRenderType.Values == null || ColorRenderType.Values.Count == 0 || ColorRenderType.SelectedIndex == -1)
                return;

            UpdateBottomKeys();
        }

        protected override void OnInitialized() {
            base.OnInitialized();
            if (Mode != null) {
                // This is a direct cast, so a mode of another type throws. When Mode is null,
                // _4dMode keeps whatever value it had before.
                _4dMode = (Tissue4DModeImpl)Mode;
            }

            // Unless the HQ4D optional-feature setting is exactly "1" (default "0"), the HQSurface
            // choice is removed from the surface options.
            if ("1" != ResourceManager.AppSettings("Product-OptionalFeatures", "HQ4D", "0")) {
                var rmv = (ChoicesViewModel)Paras["RenderGrayMaps_Surface"];
                rmv.UpdateValues(rmv.Values.Where(value => value != "HQSurface").ToArray());
            }

            // The same applies to inversion: unless the setting reads 1, the GrayInv color type is
            // removed.
            if (1 != ResourceManager.GetValue<int>("Product-OptionalFeatures", "Inversion mode", 0)) {
                var rmv = (ChoicesViewModel)Paras["ColorRenderType"];
                rmv.UpdateValues(rmv.Values.Where(value => value != "GrayInv").ToArray());
            }

            HQLightViewModel.Mode = Mode as Tissue4DModeBase;
            TouchRotateViewModel.Initialize();

            var iEditRoi = Paras.TryGetItem("RenderRoiEdit") as EditRoiViewModel;
            if (iEditRoi != null) {
                iEditRoi.Initialize();
            }
        }

        protected override void OnMyCommandExecuted(object sender, EventArgs e) {
            var btn = (ViewModel)sender;
            var desc = btn.Description;
            if (sender == StartEnd || sender == BackTo4D) {
                // For StartEnd and BackTo4D, the button first shows "Executing".
                // IdleHelper.Wait(0.05, Loaded) then runs before the mode flag is changed.
                btn.Description = "Executing";
                IdleHelper.Wait(0.05, DispatcherPriority.Loaded);
            }

            if (sender == StartEnd) {
                // StartEnd toggles live 4D. It starts the mode when stopped and stops it when
                // running.
                _4dMode.Start4D = !_4dMode.Start4D;
            }

            if (sender == MultiCut) {
                _4dMode.MultiCut4D = true;
            }

            if (sender == CancelMultiCut) {
                _4dMode.MultiCut4D = false;
            }

            if (sender == BackTo4D) {
                // In replay, BackTo4D leaves multi-cut. Otherwise it restarts live 4D.
                if (IsReplay) {
                    _4dMode.MultiCut4D = false;
                } else {
                    _4dMode.Start4D = true;
                }
            }

            if (sender == StartEnd || sender == BackTo4D) {
                // The saved description is restored only if the button still reads "Executing", so
                // a description set meanwhile is kept.
                if (btn.Description == "Executing") {
                    btn.Description = desc;
                }
            }
            base.OnMyCommandExecuted(sender, e);
        }

        public override void UpdateControlState() {
            base.UpdateControlState();
            // StartEnd is hidden during replay and in the Multicut4D state. This is set before the
            // null check, so it applies even when no mode is bound.
            StartEnd.IsVisible = !IsReplay && FourDState != FourDModeStates.Multicut4D;
            // Until _4dMode is bound, the remaining controls keep their previous visibility.
            if (_4dMode == null)
                return;

            if (FourDState == FourDModeStates.Live4D) {
                StartEnd.Description = End4DText;
            } else {
                StartEnd.Description = Start4DText;
            }

            // Playback, multi-cut and speed are shown only for states beyond Live4D by StateValue,
            // or during replay. RotateReset is shown from Live4D onward.
            var okLiveOrRender4D = _4dMode.FourDState.StateValue > FourDModeStates.Live4D.StateValue || IsReplay;
            ContinuePlayback.IsVisible = okLiveOrRender4D;
            MultiCut.IsVisible = okLiveOrRender4D;
            Speed.IsVisible = okLiveOrRender4D;
            RotateReset.IsVisible = _4dMode.FourDState.StateValue >= FourDModeStates.Live4D.StateValue || IsReplay;
            CancelMultiCut.IsVisible = false;
        }

        /// <summary>
        /// Keys are rebuilt from scratch for the current state, and null entries hold empty slots
        /// so keys keep their positions. For example, Live4D gives SR, threshold, transparency,
        /// angle, quality and smooth, which is six keys with no padding. Pre4D has no Smooth and
        /// gets one null.
        /// </summary>
        public override void UpdateBottomKeys() {
            BottomKeys.Clear();

            if (FourDState == FourDModeStates.Pre4D || FourDState == FourDModeStates.Live4D) {
                BottomKeys.Add(SR);
                // When a specific perspective render mode is selected, threshold and transparency
                // are replaced by two gaps.
                if (IsSpecificPerspectiveRenderModesSelected()) {
                    BottomKeys.Add(null);
                    BottomKeys.Add(null);
                } else {
                    BottomKeys.Add(Threshold);
                    BottomKeys.Add(Transparency);
                }

                BottomKeys.Add(VolumeAngle);
                BottomKeys.Add(Quality);

                if (FourDState == FourDModeStates.Live4D) {
                    BottomKeys.Add(Smooth);
                }
            } else if (FourDState == FourDModeStates.Render4D || FourDState == FourDModeStates.Render34DLoaded) {
                BottomKeys.Add(VolumeByVolume);

                if (IsSpecificPerspectiveRenderModesSelected()) {
                    BottomKeys.Add(null);
                    BottomKeys.Add(null);
                } else {
                    BottomKeys.Add(Threshold);
                    BottomKeys.Add(Transparency);
                }
                BottomKeys.Add(null);
                BottomKeys.Add(null);
                    BottomKeys.Add(Smooth);
            } else if (FourDState == FourDModeStates.Multicut4D) {
                BottomKeys.Add(VolumeByVolume);
                BottomKeys.Add(PrevNextSlice);
            } else if (FourDState == FourDModeStates.Pre34DLoaded) {
                // Pre34DLoaded uses the parent's replay commands as they are. The loop below pads
                // fewer than six with nulls but does not trim more than six. Any state not listed
                // ends up with six nulls.
                foreach (var keyCommand in Parent.Visual.ImageRePlayCommands) {
                    BottomKeys.Add(keyCommand);
                }
            }
            for (var i = BottomKeys.Count; i < 6; i++) {
                BottomKeys.Add(null);
            }
        }

        protected override void OnFourDStateChanged(object sender, EventArgs e) {
            base.OnFourDStateChanged(sender, e);
            HQLightViewModel.OnTissue4DModeStateChanged();
        }

        protected override void OnUninitialized(IMode oldMode) {
            base.OnUninitialized(oldMode);
            HQLightViewModel.Mode = null;
            TouchRotateViewModel.Uninitialize();

            var iEditRoi = Paras.TryGetItem("RenderRoiEdit") as EditRoiViewModel;
            if (iEditRoi != null) {
                iEditRoi.Uninitialize();
            }
        }

        protected override void OnIsActiveChanged() {
            base.OnIsActiveChanged();
            HQLightViewModel.IsActive = IsActive;
            TouchRotateViewModel.IsActive = IsActive;
        }

        /// <summary>
        /// This is null when Mode is not a Tissue4DModeBase. It does not depend on _4dMode being
        /// bound.
        /// </summary>
        protected Tissue4DModeBase FourDMode
        {
            get { return Mode as Tissue4DModeBase; }
        }

        #region Fields
        /// <summary>
        /// This is set only in OnInitialized from Mode. It stays null until then, which
        /// UpdateControlState checks for.
        /// </summary>
        protected Tissue4DModeImpl _4dMode;

        #endregion
    }
}
