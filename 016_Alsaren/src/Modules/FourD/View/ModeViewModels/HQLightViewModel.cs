/*
 * Drives the HQLightOn toggle for a 4D mode panel. The toggle is visible only when the optional
 * feature named by HQKey is on, the mode is in a render or live state, and its surface render type
 * is HQSurface. It is switched off whenever it becomes hidden, the cursor is shown, or the render
 * ROI is rendering or rendered, and each switch-off pushes false to the render ROI function and
 * the visual. Activation binds the panel's current mode and subscribes to cursor and render ROI
 * events, and deactivation undoes both.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.FourDMode;
using Alsaren.Models.SpecificImpl.FourDMode;
using Alsaren.Models.Base.Visuals;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Services.InputServices;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    public class HQLightViewModel : ActivableViewModel
    {
        private readonly ModeViewModelBase _modeVm;
        private readonly bool _supported;
        private readonly ICursorService _cursorService;
        /// <summary>
        /// Bound mode; its RenderGrayMaps_Surface ValueChanged handler is attached only while it is
        /// set.
        /// </summary>
        private Tissue4DModeBase _mode;
        /// <summary>
        /// Taken from the active visual's Tissue4DFunction on activation and cleared on
        /// deactivation.
        /// </summary>
        private Tissue3DRenderRoiFunction _renderRoiFunction;
        public ToggleCommand HQLightOn { get; private set; }
        public HQLightViewModel(ModeViewModelBase modeVm, string HQKey)
        {
            if (modeVm == null)
                throw new ArgumentNullException("modeVm");

            _modeVm = modeVm;
            _cursorService = ServiceManager.Instance.GetService<ICursorService>();

            HQLightOn = new ToggleCommand("HQLightOn", OnHQLightOnExecute)
            {
                IsVisible = false,
            };

            // Only an exact "1" enables the feature; any other value, including the passed
            // fallback "0", leaves it unsupported.
            if("1" == ResourceManager.AppSettings("Product-OptionalFeatures", HQKey, "0"))
            {
                _supported = true;
            }

        }

        internal Tissue4DModeBase Mode
        {
            get
            {
                return _mode;
            }
            // Switching modes turns the light off on the old mode and moves the render-type
            // handler to the new one, then re-evaluates visibility; assigning the same mode does
            // nothing.
            set
            {
                if (_mode != value)
                {
                    if (_mode != null)
                    {
                        // Runs before _mode is replaced, because UncheckHQLightOn writes the off
                        // value to the old mode's visual.
                        UncheckHQLightOn();
                        var renderType = _mode.Parameters.GetItem<StringParameter>(RecordParams.RenderGrayMaps_Surface);
                        renderType.ValueChanged -= UpdateHQLightState;
                    }

                    _mode = value;

                    if (_mode != null)
                    {
                        var renderType = _mode.Parameters.GetItem<StringParameter>(RecordParams.RenderGrayMaps_Surface);
                        renderType.ValueChanged += UpdateHQLightState;
                    }
                    UpdateHQLightState(null, null);
                }
            }
        }

        internal void OnTissue4DModeStateChanged()
        {
            UpdateHQLightState(null, null);
        }
        /// <summary>
        /// Example: with the feature on, a mode in Live4D and render type HQSurface, the toggle is
        /// visible. Changing the render type to anything else hides it and, if it was checked,
        /// turns it off.
        /// </summary>
        internal void UpdateHQLightState(object sender, EventArgs e)
        {
            if (_supported && _mode != null)
            {
                // ThreeDModeStates and FourDModeStates values are both compared against the same
                // FourDState.
                var modeVisible = _mode.FourDState == ThreeDModeStates.Render3D ||
                                   _mode.FourDState == FourDModeStates.Live4D ||
                                   _mode.FourDState == FourDModeStates.Render4D ||
                                   _mode.FourDState == FourDModeStates.Render34DLoaded;

                var renderType = _mode.Parameters.GetItem<StringParameter>(RecordParams.RenderGrayMaps_Surface);
                HQLightOn.IsVisible = modeVisible && renderType.Value == "HQSurface";
            }
            else
            {
                HQLightOn.IsVisible = false;
            }

            if (!HQLightOn.IsVisible && HQLightOn.IsChecked)
            {
                UncheckHQLightOn();
            }
        }

        private void UncheckHQLightOn()
        {
            // Needs a bound mode because the off value is written to that mode's visual.
            if (HQLightOn.IsChecked && _mode != null)
            {
                HQLightOn.IsChecked = false;
                if (_renderRoiFunction != null)
                {
                    _renderRoiFunction.HQLightOn = false;
                }
                _mode.Visual.SetParameter(RecordParams.HQLightOn, false);
                
            }
        }
        private void OnHQLightOnExecute(object o)
        {
            if (_mode != null && HQLightOn.IsEnabled)
            {
                HQLightOn.IsChecked = !HQLightOn.IsChecked;
                // _renderRoiFunction is set only while this view model is active and a
                // Tissue4DFunction exists; otherwise it is skipped.
                if (_renderRoiFunction != null)
                {
                    _renderRoiFunction.HQLightOn = HQLightOn.IsChecked;
                }
                // Turning the light on while the cursor is shown sends the Cursor key action,
                // since OnCursorServiceCursorStateChanged unchecks the light whenever the cursor
                // is shown.
                if (HQLightOn.IsChecked && _cursorService.ShowCursor)
                {
                    ServiceManager.Instance.GetService<IHardkeyboardService>().ExecuteAction(ManagedParamIds.Cursor);
                }
                _mode.Visual.SetParameter(RecordParams.HQLightOn, HQLightOn.IsChecked);
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // The render ROI function and cursor handler are hooked up before Mode is set, and an
            // initial cursor check runs right away.
            if (IsActive)
            {
                var probeManager = ServiceManager.Instance.GetService<IProbeManager>();

                var visual = probeManager.ScanImage.ActiveVisual;
                var tissue4DFunction = visual.SupportedFunctions.TryGetItem(N.Tissue4DFunction) as Tissue4DFunction;
                if (tissue4DFunction != null)
                {
                    _renderRoiFunction = tissue4DFunction.RenderRoiFunction;
                }

                if (_renderRoiFunction != null)
                {
                    _renderRoiFunction.RenderRoiStateChanged += OnRenderRoiStateChanged;
                }
                
                _cursorService.CursorStateChanged += OnCursorServiceCursorStateChanged;
                OnCursorServiceCursorStateChanged(null, null);
                Mode = _modeVm.Mode as Tissue4DModeBase;
            }
            else
            {
                // Clearing Mode first turns the light off while _renderRoiFunction is still set,
                // so the function also receives the off value.
                Mode = null;
                _cursorService.CursorStateChanged -= OnCursorServiceCursorStateChanged;
                if (_renderRoiFunction != null)
                {
                    _renderRoiFunction.RenderRoiStateChanged -= OnRenderRoiStateChanged;
                    _renderRoiFunction = null;
                }
            }
        }

        void OnCursorServiceCursorStateChanged (object sender , EventArgs e)
        {
            if (_cursorService.ShowCursor && HQLightOn.IsChecked)
            {
                UncheckHQLightOn();
            }
        }
        void OnRenderRoiStateChanged (object sender , EventArgs e)
        {
            // The light may stay on only while the render ROI is neither rendering nor rendered.
            if (_renderRoiFunction != null && (_renderRoiFunction.RenderRoiState == RenderRoiStates.Rendering || _renderRoiFunction.RenderRoiState == RenderRoiStates.Rendered) && HQLightOn.IsChecked)
            {
                UncheckHQLightOn();
            }
        }

    }
}
