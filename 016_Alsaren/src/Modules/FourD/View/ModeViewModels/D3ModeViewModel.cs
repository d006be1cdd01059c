/*
 * D3ModeViewModel connects a 3D view's helper view models to the mode's lifecycle. These are the
 * HQ light, touch-rotate and ROI-edit view models. They are created in the constructor, bound in
 * OnInitialized, released in OnUninitialized, and kept in step through OnIsActiveChanged and
 * OnFourDStateChanged. PreLoadParameters adds free-view choices and the ROI editor to the base
 * parameter list and hooks the ContinuePlayback toggle to image-reference visibility.
 * Free3DViewModel reuses all of this under another name, adds an end-build button and a probe
 * speed parameter, and hides ROI editing while its mode is in the pre-3D stage.
 */
namespace Alsaren.Modules.FourD.View.ModeViewModels {
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Models.SpecificImpl.FourDMode;
    using Alsaren.Modules.FourD.View.Pre3DRoi;
    using Alsaren.Models.FourDMode;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DataManager.Infrastructure;

    public class D3ModeViewModel : D3ModeViewModelBase {
        /// <summary>
        /// One instance lives for the whole view model. It is added to the parameter list in
        /// PreLoadParameters and initialized and uninitialized together with the mode.
        /// </summary>
        private readonly EditRoiViewModel _editRoiViewModel;
        /// <summary>
        /// The public constructor passes N.V3D as the name. The protected overload lets
        /// Free3DViewModel supply N.FREE3D instead.
        /// </summary>
        public D3ModeViewModel(FourDModesContainer rootViewModel) : this(rootViewModel, N.V3D) { }

        protected D3ModeViewModel(FourDModesContainer rootViewModel, string name)
            : base(rootViewModel, name)
        {
            HQLightViewModel = new HQLightViewModel(this, "HQ3D");
            TouchRotateViewModel = new TouchRotateViewModel(this);

            _editRoiViewModel = new EditRoiViewModel("RenderRoiEdit");
        }

        protected override void OnInitialized() {
            base.OnInitialized();

            // Only the first three surface gray-map values are kept. If fewer than three exist,
            // Take returns them all. The direct cast throws if the parameter is not a
            // ChoicesViewModel.
            var rmv = (ChoicesViewModel)Paras["SrvRenderGrayMaps_Surface"];
            var values = rmv.Values.Take(3).ToArray();
            rmv.UpdateValues(values);

            // The as cast leaves the HQ light view model with a null mode when the mode is not a
            // Tissue4DModeBase.
            HQLightViewModel.Mode = Mode as Tissue4DModeBase;
            TouchRotateViewModel.Initialize();

            _editRoiViewModel.Initialize();
        }

        protected override IList<NamedViewModelBase> PreLoadParameters() {
            var list = base.PreLoadParameters();

            list.Add(new ChoicesViewModel("FreeViewDirection",false) { Description = "Direction" });
            list.Add(new ChoicesViewModel("FreeViewRoute",false) { Description = "Route" });
            list.Add(new UpDownViewModel("FreeViewThickness") { Description = "SliceThickness" });
            list.Add(new ChoicesViewModel("FreeViewImageReference", false) { Description = "ImageReference" });
            list.Add(new ChoicesViewModel("EraseMode",false));

            // First throws if the base list has no ContinuePlayback item. The handler re-evaluates
            // image-reference visibility each time playback is toggled.
            var iPlay = (BoolViewModel)list.First(x => x.Name == "ContinuePlayback");
            iPlay.IsCheckedChanged += D3ModeViewModel_IsCheckedChanged;

            list.Add(_editRoiViewModel);

            return list;
        }

        void D3ModeViewModel_IsCheckedChanged(object sender, EventArgs e) { UpdateImageReferenceVisibility(); }

        /// <summary>
        /// The image-reference selector is shown only while continuous playback is off.
        /// </summary>
        protected override void UpdateImageReferenceVisibility() {
            var parImageReference = Mode.Parameters.GetItem<Models.Base.Parameters.StringParameter>((RecordParams)14006);

            ActiveImageReference.IsVisible =
                !ContinuePlayback.IsChecked;
        }

        protected override void OnFourDStateChanged(object sender, EventArgs e) {
            base.OnFourDStateChanged(sender, e);
            HQLightViewModel.OnTissue4DModeStateChanged();
        }

        protected override void OnUninitialized(Models.Base.Modes.IMode oldMode) {
            base.OnUninitialized(oldMode);
            // Clearing the mode undoes the binding made in OnInitialized.
            HQLightViewModel.Mode = null;
            TouchRotateViewModel.Uninitialize();

            _editRoiViewModel.Uninitialize();
        }

        protected override void OnIsActiveChanged() {
            base.OnIsActiveChanged();
            HQLightViewModel.IsActive = IsActive;
            TouchRotateViewModel.IsActive = IsActive;
        }
    }

    public class Free3DViewModel : D3ModeViewModel {
        public ButtonCommand EndFree3D { get; private set; }

        public UpDownViewModel ProbeMoveSpeed { get { return (UpDownViewModel)Paras["ProbeMoveSpeed"]; } }

        public Free3DViewModel(FourDModesContainer rootViewModel)
            : base(rootViewModel, N.FREE3D){
            EndFree3D = new ButtonCommand("EndFree3D") { Icon = IconEnum.Start };
            EndFree3D.Executed += OnEndFree3DExecuted;
        }

        /// <summary>
        /// Does nothing when ThreeDMode is null. Otherwise it resets the build progress to 0.0
        /// before asking the mode to end the build.
        /// </summary>
        protected void OnEndFree3DExecuted(object sender, EventArgs e) {
            if (ThreeDMode != null) {
                Build3DProgress = 0.0;
                ThreeDMode.End3DBuildRequest();
            }
        }

        protected override IList<NamedViewModelBase> PreLoadParameters() {
            var list = base.PreLoadParameters();
            list.Add(new UpDownViewModel("ProbeMoveSpeed"));
            return list;
        }

        protected override void OnFourDStateChanged(object sender, EventArgs e) {
            base.OnFourDStateChanged(sender, e);
            // If the mode is not a Free3DMode, EditRoi visibility stays as it was. Otherwise ROI
            // editing is hidden during the pre-3D stage.
            var mode = Mode as Free3DMode;
            if (mode != null) {
                EditRoi.IsVisible = !mode.InPre3D;
            }
        }

        /// <summary>
        /// The two keys are hidden after the base update runs, so anything the base update sets on
        /// them is overridden.
        /// </summary>
        public override void UpdateControlState() {
            base.UpdateControlState();
            VolumeAngle.IsVisible = false;
            Quality.IsVisible = false;
        }
    }
}
