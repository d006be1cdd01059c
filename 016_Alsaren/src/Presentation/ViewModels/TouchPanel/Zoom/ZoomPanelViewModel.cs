/*
 * The touch-panel zoom page, which steps the zoom function's ZoomStep index in response to pinch
 * gestures. Its enabled, active and visible flags are recomputed from three inputs: the
 * ShowZoomPanel system setting, the active visual of the scan image, and whether the ZoomFunction
 * is running. Each of these sources calls back into OnUpdateState. Activating this panel
 * deactivates any other active panel in the parent. Hiding it reactivates the panel whose mode is
 * active. Pinch deltas are queued on the dispatcher, and only the most recent one is acted on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Commands;
using Alsaren.Modules.RenderModule.View.Containers;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using System.Windows.Input;
using Alsaren.Models.Zoom;
using Alsaren.Models.Base;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Parameters;
using System.Windows.Controls;
using System.Windows;
using Alsaren.Modules.RenderModule.View.Containers.Common;
namespace Alsaren.Presentation.ViewModels.TouchPanel.Zoom
{
    public class ZoomPanelViewModel : ModeViewModelBase
    {
        #region fields
        /// <summary>
        /// Holds the most recent delta so that queued handlers for older deltas can tell they are
        /// stale.
        /// </summary>
        private ManipulationDeltaEventArgs _nextDeltaEventArgs;
        private readonly FunctionFacade<ZoomFunction> _zoomFunctionFacade;
        readonly BoolParameter _showZoomPanelParameter;
        readonly ScanImageViewModel _scanImageViewModel;
        #endregion fields
        #region properties
        public ScanImageViewModel ScanImageViewModel
        {
            get
            {
                return _scanImageViewModel;
            }
        }
        public Command ManipulationDeltaCommand { get; private set; }
        public Command ManipulationStartingCommand { get; private set; }
        public Command ManipulationCompleteCommand { get; private set; }
        public Command ManipulationStartedCommand { get; private set; }
        #endregion properties
        /// <summary>
        /// Commands are created before the facade is activated, and the initial OnZoomStateChanged
        /// call comes last, so the first state computation sees every dependency in place.
        /// </summary>
        public ZoomPanelViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "Zoom")
        {
            this.Description = "Zoom";

            ManipulationDeltaCommand = new Command("ManipulateDelta", OnManipulateDeltaCommandExecute) { Description = "ManipulateDelta" };
            ManipulationStartingCommand = new Command("ManipulateStarting", OnManipulateStartingCommandExecute) { Description = "ManipulateStarting" };
            ManipulationCompleteCommand = new Command("ManipulationComplete", OnManipulateCompleteCommandExecute) { Description = "ManipulationComplete" };
            ManipulationStartedCommand = new Command("ManipulationStarted", OnManipulateStartedCommandExecute) { Description = "ManipulationStarted" };
       
            _scanImageViewModel = new ScanImageViewModel(false);
            ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            _showZoomPanelParameter = systemSettingManager.Parameters["ShowZoomPanel"] as BoolParameter;
            if (_showZoomPanelParameter != null)
            {
                _showZoomPanelParameter.ValueChanged += OnUpdateState;
            }
           
            // The scan image view model is initialized only when both size resources exist.
            // Otherwise it is left uninitialized.
            if (System.Windows.Application.Current.Resources.Contains("ZoomTouchPanel.ScanImageControl.Height") &&
               System.Windows.Application.Current.Resources.Contains("ZoomTouchPanel.ScanImageControl.Width"))
            {
                double height = (double)System.Windows.Application.Current.Resources["ZoomTouchPanel.ScanImageControl.Height"];
                double width = (double)System.Windows.Application.Current.Resources["ZoomTouchPanel.ScanImageControl.Width"];
                Size renderSize = new Size(width, height);
                IProbeManager probeManager = ServiceManager.Instance.GetService<Alsaren.Models.Base.IProbeManager>();
                _scanImageViewModel.Initialize(probeManager, renderSize);
            }

            // The callback runs whenever the facade's ZoomFunction changes. It moves the event
            // handlers from the old function to the new one.
            _zoomFunctionFacade = new FunctionFacade<ZoomFunction>("ZoomFunction", OnRegisterZoomFunctionEvents);
            _zoomFunctionFacade.Activate();
            // Computes the initial flags, since no state event may fire before the panel is first
            // shown.
            OnZoomStateChanged(null, null);
            
        }
        /// <summary>
        /// Hooks the new function before unhooking the old one, then recomputes the flags for the
        /// new function.
        /// </summary>
        private void OnRegisterZoomFunctionEvents(FunctionChangedArgs<ZoomFunction> args)
        {
            ZoomFunction newFunction = args.NewFunction;
            if (newFunction != null)
            {
                newFunction.StateChanged += OnZoomStateChanged;
                newFunction.EnabledChanged += OnZoomStateChanged;
            }

            ZoomFunction oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged -= OnZoomStateChanged;
                oldFunction.EnabledChanged -= OnZoomStateChanged;
            }
            OnZoomStateChanged(null, null);
        }

        private void OnZoomStateChanged(object sender, EventArgs e)
        {
            OnUpdateState(null, EventArgs.Empty);
        }
        private void OnUpdateState(object sender, EventArgs e)
        {
            IScanImage scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            Models.Base.Visuals.IVisual visual = scanImage.ActiveVisual;
            // Enabled needs the setting turned on and an active visual. A missing setting counts
            // as off.
            this.IsEnabled = _showZoomPanelParameter != null && _showZoomPanelParameter.Value && visual != null && visual.Active;
            // Active and visible additionally require a running zoom function. The two are always
            // set together.
            this.IsActive = this.IsVisible = this.IsEnabled && _zoomFunctionFacade.Function != null && _zoomFunctionFacade.Function.Running;
        }
        /// <summary>
        /// The panel preloads no parameter view models.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            List<NamedViewModelBase> viewModels = new List<NamedViewModelBase>();
            return viewModels;
        }
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Setting IsActive on the other panel runs that panel's own handlers, so only one
            // panel stays active.
            if (IsActive)//显示，如果已有其他Panel是显示，则关闭之
            {
                var activePanel = Parent.Items.FirstOrDefault(x => x.IsActive && x != this);
                if (activePanel != null)
                {
                    activePanel.IsActive = false;
                }
            }

            // Keeps the embedded scan image active only while this panel is active.
            this.ScanImageViewModel.IsActive = this.IsActive;
        }
        protected override void OnIsVisibleChanged()
        {
            base.OnIsVisibleChanged();

            if (!IsVisible)//关闭，将模式Panel重新显示
            {
                // Hands the display back to the panel whose mode is active. If none matches,
                // nothing is reactivated.
                var modePanel = Parent.Items.FirstOrDefault(x => x.Mode != null && x.Mode.Active);
                if (modePanel != null)
                {
                    modePanel.IsActive = true;
                }
            }
        }
        /// <summary>
        /// Cumulative X scale at the previously handled delta. A value of 0 means no baseline
        /// exists yet for the current gesture.
        /// </summary>
        private double _lastScaleX = 0.0d;
        private void OnManipulateDeltaCommandExecute(object obj)
        {
            ManipulationDeltaEventArgs eventArgs = obj as ManipulationDeltaEventArgs;
            if (eventArgs != null)
            {
                // Each delta replaces the pending one before it is queued. Handlers that run later
                // for earlier deltas find a mismatch and drop out.
                _nextDeltaEventArgs = eventArgs;
                // Background priority lets the dispatcher finish input and rendering first, so
                // bursts of deltas collapse into one zoom step.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => AsynZoomHandle(eventArgs)),
                    System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        void AsynZoomHandle(ManipulationDeltaEventArgs eventArgs)
        {
            // Only the newest queued delta is processed. Older ones return without touching state.
            if (_nextDeltaEventArgs == eventArgs)
            {
                if (eventArgs != null)
                {
                    double crtScaleX = eventArgs.CumulativeManipulation.Scale.X;
                    int step = 0;
                    // The first delta of a gesture only records a baseline. No step is taken then,
                    // or while zoom is not running.
                    if (_zoomFunctionFacade.Function.Running && _lastScaleX != 0.0d)
                    {
                        // The direction of change, not its size, picks the step. Going from 1.10
                        // to 1.25 adds one to the index, and going from 1.25 to 1.20 subtracts
                        // one.
                        if (crtScaleX - _lastScaleX > 0.0d)
                        {
                            step = 1;
                        }
                        else if (crtScaleX - _lastScaleX < 0.0d)
                        {
                            step = -1;
                        }
                        else
                        {
                            // An unchanged scale takes no step. The baseline is updated and the
                            // method returns early.
                            _lastScaleX = crtScaleX;
                            return;
                        }
                        // At most one index step is taken per processed delta.
                        _zoomFunctionFacade.Function.ZoomStep.Index += step;
                    }
                    // The baseline is updated even when zoom is not running, so a later comparison
                    // uses the latest scale.
                    _lastScaleX = crtScaleX;
                }
            }
        }
        private void OnManipulateStartingCommandExecute(object obj)
        {
            ManipulationStartingEventArgs eventArgs = (ManipulationStartingEventArgs)obj;
            if (eventArgs != null)
            {
                // With single touch disabled, one finger does not start a manipulation, which
                // leaves pinch as the input that drives zoom.
                if (eventArgs.IsSingleTouchEnabled)
                {
                    eventArgs.IsSingleTouchEnabled = false;
                }
            }
        }

        private void OnManipulateStartedCommandExecute(object obj)
        { }
        private void OnManipulateCompleteCommandExecute(object obj)
        {
            ManipulationCompletedEventArgs eventArgs = (ManipulationCompletedEventArgs)obj;
            if (eventArgs != null)
            {
                // Clearing the baseline makes the next gesture start fresh instead of comparing
                // against the last scale of this one.
                _lastScaleX = 0.0d;
            }
        }
    }
}
