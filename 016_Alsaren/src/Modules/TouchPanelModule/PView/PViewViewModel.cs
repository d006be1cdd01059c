/*
 * Drives the touch-panel screen for the panorama view function, which it fetches from the parent's
 * "pView" function entry each time it becomes active. On activation it subscribes to the
 * function's review-mode change and, for the live variant, to its running-phase change, then calls
 * both handlers directly so the buttons match the current state at once. On deactivation it
 * unsubscribes and shows the sibling view models again. While a live run is in progress, every
 * other visible sibling is hidden and recorded so it can be restored later. Start/End and
 * Reacquisition both advance the live function to its next step, and Exit stops the function and
 * unfreezes live imaging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;

using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.AdditionalFeatures.PView;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
namespace Alsaren.Modules.TouchPanelModule.PView
{
    public class PViewViewModel : ModeViewModelBase
    {
        /// <summary>
        /// Assigned on activation; the command handlers and the deactivation branch rely on it
        /// having been set by an earlier activation.
        /// </summary>
        private PanoramaViewFunction _pviewFunction;
        /// <summary>
        /// Holds exactly the siblings hidden by the running-phase handler, so only those are shown
        /// again; it is cleared after each restore.
        /// </summary>
        private readonly List<ModeViewModelBase> _hiddenVms = new List<ModeViewModelBase>();
        public PViewViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "PView")
        {
            Description = "PView";
            // Exit is made visible only for the live variant of the function.
            Exit = new ButtonCommand("Exit", OnExitExecute,
                null, null) { Icon = IconEnum.Exit };
            //PView Start/End/Cancle without finishing
            Reacquisition = new ButtonCommand("Reacquisition", OnReacquisitionExecute,
                           null, null) { IsVisible = false, Icon = IconEnum.Redo };
            // Its label, icon, checked and enabled state are set by the running-phase handler, not
            // here.
            StartEnd = new ToggleCommand("StartEnd", OnStartEndExecute,
                           null, null);
            // Visible for a stored panorama and, in the live case, only after a run has finished.
            ReviewOriginalFrames = new ToggleCommand("ReviewOriginalFrames", OnReviewOriginalFramesExecute,
                           null, null) { Icon = IconEnum.Function };
        }

        /// <summary>
        /// Flips between Reviewing and PView; any mode other than Reviewing switches to Reviewing.
        /// The toggle's checked state follows from the review-mode handler.
        /// </summary>
        private void OnReviewOriginalFramesExecute(object args)
        {
            if (_pviewFunction.ReviewMode == ReviewMode.Reviewing)
            {
                _pviewFunction.UpdateReviewMode(ReviewMode.PView);
            }
            else
            {
                _pviewFunction.UpdateReviewMode(ReviewMode.Reviewing);
            }
        }
        /// <summary>
        /// The cast requires the live variant; Start/End is made visible only in that case.
        /// </summary>
        private void OnStartEndExecute(object args)
        {
            ((LivePanoramaViewFunction)_pviewFunction).GotoNextStep();
        }
        /// <summary>
        /// 退出pview
        /// </summary>
        public ButtonCommand Exit { get; private set; }

        /// <summary>
        /// No parameters are preloaded for this mode.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            List<NamedViewModelBase> lists = new List<NamedViewModelBase>();
            return lists;
        }

        public override void UpdateBottomKeys()
        {
            //首先按常规更新
            BottomKeys.Clear();
            // Six null entries keep the bottom row at a fixed six slots, all of them empty.
            List<NamedViewModelBase> bottomkeys = new List<NamedViewModelBase>();
            for (int i = 0; i < 6; i++)
            {
                bottomkeys.Add(null);
            }
            BottomKeys.AddRange(bottomkeys);
        }


        public ToggleCommand StartEnd { get; private set; }
        public ToggleCommand ReviewOriginalFrames { get; private set; }
        public ButtonCommand Reacquisition { get; private set; }
        /// <summary>
        /// Reacquisition is shown only in the AfterRunning phase, so the next step starts a new
        /// acquisition from that state.
        /// </summary>
        private void OnReacquisitionExecute(object args)
        {
            ((LivePanoramaViewFunction)_pviewFunction).GotoNextStep();
        }
        /// <summary>
        /// Stops the function and clears the freeze on the probe manager's live image.
        /// </summary>
        private void OnExitExecute(object args)
        {
            _pviewFunction.Running = false;
            ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual.Freezed = false;
        }
        protected override void OnIsVisibleChanged()
        {
            base.OnIsVisibleChanged();
            if (IsVisible == false)
            {
                // When this view is hidden, the first sibling whose mode is active becomes the
                // active view model instead.
                var first = Parent.Items.FirstOrDefault(x => x.Mode != null && x.Mode.Active);
                if (first != null)
                    first.IsActive = true;
            }
        }
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {

                // Looked up on every activation, so the function currently held by the "pView"
                // adapter is used.
                _pviewFunction = (Parent.Funtions["pView"].Adapter as PanoramaViewFunctionAdapter).FunctionFacade.Function;
                _pviewFunction.ReviewModeChanged += OnPviewFunctionReviewModeChanged;
                var livePviewFunc = _pviewFunction as LivePanoramaViewFunction;
                if (livePviewFunc != null)
                {
                    livePviewFunc.RunningPhaseChanged += OnLivePViewFunctionRunningPhaseChanged;
                    // The function itself is passed as sender because the handler casts sender to
                    // the live type.
                    OnLivePViewFunctionRunningPhaseChanged(livePviewFunc, null);
                    Exit.IsVisible = true;
                    StartEnd.IsVisible = true;
                }
                else
                {
                    // For the stored variant, siblings are hidden but not added to the hidden
                    // list, so deactivation does not show them again.
                    foreach (var item in Parent.Items)
                    {
                        if (item != this && item.IsVisible)
                        {
                            item.IsVisible = false;
                        }
                    }
                    Exit.IsVisible = false;
                    StartEnd.IsVisible = false;
                    Reacquisition.IsVisible = false;
                    ReviewOriginalFrames.IsVisible = true;
                }
                // Sets the review toggle to the current mode without waiting for an event.
                OnPviewFunctionReviewModeChanged(null, null);


                //check others
                var viewmodel = Parent.Items.FirstOrDefault(x => x.IsActive && x != this);
                // Only the first other active sibling is found and deactivated, so this view model
                // is left as the active one.
                if (viewmodel != null)
                    viewmodel.IsActive = false;
            }
            else
            {
                //show other
                foreach (var item in _hiddenVms)
                {
                    // Shows again whatever siblings the running phase hid, before the
                    // subscriptions are dropped.
                    item.IsVisible = true;
                }
                _hiddenVms.Clear();
                // Unsubscribing stops the function from updating this view model's buttons while
                // it is inactive.
                _pviewFunction.ReviewModeChanged -= OnPviewFunctionReviewModeChanged;
                var livePviewFunc = _pviewFunction as LivePanoramaViewFunction;
                if (livePviewFunc != null)
                {
                    livePviewFunc.RunningPhaseChanged -= OnLivePViewFunctionRunningPhaseChanged;
                }
            }

        }

        private void OnPviewFunctionReviewModeChanged(object sender, EventArgs e)
        {
            // Ignores the event arguments and reads the current mode from the function.
            ReviewOriginalFrames.IsChecked = _pviewFunction.ReviewMode == ReviewMode.Reviewing;
        }
        private void OnLivePViewFunctionRunningPhaseChanged(object sender, EventArgs e)
        {
            var pview = (LivePanoramaViewFunction)sender;
            if (pview.RunningPhase == RunningStatus.Running)
            {
                _hiddenVms.Clear();
                //hide other
                foreach (var item in Parent.Items)
                {
                    if (item != this && item.IsVisible)
                    {
                        // Recorded so that the Before phase or deactivation can show the sibling
                        // again.
                        _hiddenVms.Add(item);
                        item.IsVisible = false;
                    }
                }
            }
            else if (pview.RunningPhase == RunningStatus.Before)
            {
                //show other
                foreach (var item in _hiddenVms)
                {
                    item.IsVisible = true;
                }
                _hiddenVms.Clear();
            }
            // Before and Running leave Start/End enabled and show it as Start or Stop.
            // AfterRunning disables Start/End and shows Reacquisition and the review toggle. Any
            // other phase leaves the buttons unchanged.
            switch (pview.RunningPhase)
            {
                case RunningStatus.Before:
                    StartEnd.IsChecked = false;
                    StartEnd.Description = "Start";
                    StartEnd.Icon = IconEnum.Add;
                    StartEnd.IsEnabled = true;

                    Reacquisition.IsVisible = false;
                    ReviewOriginalFrames.IsVisible = false;
                    break;
                case RunningStatus.Running:
                    StartEnd.IsChecked = true;
                    StartEnd.Description = "Stop";
                    StartEnd.Icon = IconEnum.Stop;
                    StartEnd.IsEnabled = true;

                    Reacquisition.IsVisible = false;
                    ReviewOriginalFrames.IsVisible = false;
                    break;
                case RunningStatus.AfterRunning:
                    StartEnd.IsChecked = false;
                    StartEnd.Description = "Start";
                    StartEnd.Icon = IconEnum.Add;
                    // After a run, starting again goes through Reacquisition rather than
                    // Start/End.
                    StartEnd.IsEnabled = false;

                    Reacquisition.IsVisible = true;
                    ReviewOriginalFrames.IsVisible = true;
                    break;
            }

        }
    }
}
