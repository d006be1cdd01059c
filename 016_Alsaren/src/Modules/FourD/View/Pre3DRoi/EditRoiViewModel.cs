/*
 * Keeps two toggles, Curve and FixRoi, in step with the Convex3DeditRoi and Convex3DfixRoi
 * parameters of the active Tissue4DModeBase mode, in both directions. Initialize subscribes to
 * active-mode changes. Each change resets ActiveD3Mode, which moves the parameter handlers to the
 * new mode and copies its current values into the toggles. Parameter updates run under a paused
 * ProcessingBreaker so the toggle handlers ignore them. A user toggle instead calls ExecuteCurve
 * or ExecuteRoiFix, and switching it on while the cursor is shown also sends a Freeze action.
 * Uninitialize unsubscribes and clears the mode.
 */
namespace Alsaren.Modules.FourD.View.Pre3DRoi {
    using System;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Models.Base.Utilities;
    using Alsaren.Models.FourDMode;
    using Alsaren.Services.InputServices;

    public class EditRoiViewModel : NamedViewModelBase
    {
        public BoolViewModel RenderRoiCurve { get; private set; }
        public BoolViewModel RenderRoiFix { get; private set; }

        Tissue4DModeBase _activeD3Mode;
        /// <summary>
        /// Assigning the same mode again returns early, so handlers are never attached twice.
        /// </summary>
        Tissue4DModeBase ActiveD3Mode
        {
            get
            {
                return _activeD3Mode;
            }
            set
            {
                if (_activeD3Mode == value)
                {
                    return;
                }
                if (_activeD3Mode != null)
                {
                    // Handlers are removed from the old mode's parameters first, so later changes
                    // there cannot reach these toggles.
                    var parameter = _activeD3Mode.Parameters.TryGetItem(RecordParams.Convex3DfixRoi);
                    parameter.ValueChanged -= OnFixRoiValueChanged;

                    var parameter2 = _activeD3Mode.Parameters.TryGetItem(RecordParams.Convex3DeditRoi);
                    parameter2.ValueChanged -= OnEditRoiOnValueChanged;
                }
                _activeD3Mode = value;
                if (_activeD3Mode != null)
                {
                    var parameter = _activeD3Mode.Parameters.TryGetItem(RecordParams.Convex3DfixRoi);
                    parameter.ValueChanged += OnFixRoiValueChanged;
                    // Calling the handler immediately copies the parameter's current value into
                    // the toggle without waiting for a change.
                    OnFixRoiValueChanged(parameter, null);

                    var parameter2 = _activeD3Mode.Parameters.TryGetItem(RecordParams.Convex3DeditRoi);
                    parameter2.ValueChanged += OnEditRoiOnValueChanged;
                    OnEditRoiOnValueChanged(parameter2, null);
                }
            }
        }
       
        /// <summary>
        /// While paused, both IsCheckedChanged handlers return at once. This stops a
        /// parameter-driven toggle change from being sent back to the mode.
        /// </summary>
        private readonly ProcessingBreaker _processingBreaker = new ProcessingBreaker();
        public EditRoiViewModel(string name):base(name)
        {
            RenderRoiCurve = new BoolViewModel( "Curve")
            {
                Icon = IconEnum.ImageConvert3DRoiEditCurvePath,
            };
            RenderRoiCurve.IsCheckedChanged += RenderRoiCurveOnIsCheckedChanged;


            RenderRoiFix = new BoolViewModel( "FixRoi")
            {
                Icon = IconEnum.ImageConvert3DRoiFixRoiPath,
            };
            RenderRoiFix.IsCheckedChanged += RenderRoiFixOnIsCheckedChanged;

            IsCustomized = true;
        }
        /// <summary>
        /// sender must be a BoolParameter. A true value sets the toggle's Index to ToggleState.On,
        /// and false sets it to Off.
        /// </summary>
        void OnFixRoiValueChanged(object sender, EventArgs e)
        {
            var parameter = (BoolParameter)sender;
            using (_processingBreaker.PauseProcessing())
            {
                RenderRoiFix.Index = (int)(parameter.Value ? ToggleState.On : ToggleState.Off);
            }
        }

        void OnEditRoiOnValueChanged(object sender, EventArgs e)
        {
            var parameter = (BoolParameter)sender;
            using (_processingBreaker.PauseProcessing())
            {
                RenderRoiCurve.Index = (int)(parameter.Value ? ToggleState.On : ToggleState.Off);
            }
        }

        /// <summary>
        /// Runs only for user changes made while a mode is attached. Switching the toggle off calls
        /// ExecuteCurve(false) and nothing more.
        /// </summary>
        void RenderRoiCurveOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            if (_processingBreaker.Paused)
            {
                return;
            }
            if (_activeD3Mode == null)
            {
                return;
            }
            _activeD3Mode.ExecuteCurve(RenderRoiCurve.IsChecked);
            var cursor = ServiceManager.Instance.GetService<ICursorService>();
            if (RenderRoiCurve.IsChecked)
            {
                // The Freeze action is sent only when the toggle turns on and the cursor service
                // reports the cursor as shown.
                if (cursor.ShowCursor)
                {
                    ServiceManager.Instance.GetService<IHardkeyboardService>().ExecuteAction((ManagedParamIds.Freeze));

                }
            }
        }
        /// <summary>
        /// The handler is called once after subscribing so the current mode is picked up at once.
        /// Initialize must be paired with Uninitialize.
        /// </summary>
        public void Initialize()
        {
            var pm = ServiceManager.Instance.GetService<IProbeManager>();
            pm.ScanImage.ActiveVisualActiveModeChanged += ActiveVisualOnActiveModeChanged;
            ActiveVisualOnActiveModeChanged(null, null);
        }

        public void Uninitialize()
        {
            var pm = ServiceManager.Instance.GetService<IProbeManager>();
            pm.ScanImage.ActiveVisualActiveModeChanged -= ActiveVisualOnActiveModeChanged;
            // Setting the mode to null detaches the parameter handlers from the last mode.
            ActiveD3Mode = null;
        }

        /// <summary>
        /// Mirrors the Curve handler, but calls ExecuteRoiFix on the FixRoi toggle.
        /// </summary>
        void RenderRoiFixOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            if (_processingBreaker.Paused)
            {
                return;
            }
            if (_activeD3Mode == null)
            {
                return;
            }
            _activeD3Mode.ExecuteRoiFix(RenderRoiFix.IsChecked);
            var cursor = ServiceManager.Instance.GetService<ICursorService>();
            if (RenderRoiFix.IsChecked)
            {
                if (cursor.ShowCursor)
                {
                    ServiceManager.Instance.GetService<IHardkeyboardService>().ExecuteAction((ManagedParamIds.Freeze));

                }
            }

        }

        void ActiveVisualOnActiveModeChanged(object sender, EventArgs eventArgs)
        {
            var pm = ServiceManager.Instance.GetService<IProbeManager>();
            // Any active mode that is not a Tissue4DModeBase becomes null, which detaches the
            // toggles from the previous mode.
            var mode = pm.ScanImage.ActiveVisual.ActiveMode as Tissue4DModeBase;
            ActiveD3Mode = mode;
        }


    }
}
