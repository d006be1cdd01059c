/*
 * Keeps the simple-mode EI panel in step with its ultrasound mode, taking panel State and
 * NormalView from two inputs: the mode's visibility and the state of its live visual. Both inputs
 * pass the same gate, StateChangedBreakerLevel. While it is above zero, IsEnabled and IsVisible
 * still follow the mode, but State and NormalView keep their values. ForceChangeState lifts the
 * gate for one pass to resync from the visual's freeze flag. UpdateBottomKeys rebuilds the bottom
 * key row from whichever NormalView results.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.EI;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.SimpleUIModule.View.V2
{
    /// <summary>
    /// SimpleUIEIViewModel继承EIModeViewModel，简洁模式用于伪彩组织血流B法的runtime instance.
    /// </summary>
    public class SimpleUIEIViewModel : EIModeViewModel, IStateChangedBreaker, IProbeAppControlHost
    {
        /// <summary>
        /// Holds the first live visual seen in OnModeChanged. The state handler reads its State,
        /// and a non-null value marks the subscription as already made.
        /// </summary>
        private ILiveVisual _liveVisual;

        #region Properties

        public ProbesPanelViewModel ProbesPanel { get; private set; }

        /// <summary>
        /// Forwards to the probes panel's Save command. ProbesPanel is assigned in the constructor,
        /// so this getter works only after construction.
        /// </summary>
        public ButtonCommand Save { get { return ProbesPanel.Save; } }
        
        /// <summary>
        /// StateChangedBreakerLevel>0时不会由于OnModeVisibleChanged和OnLiveVisualStateChanged改变State.
        /// As State value is critical, we need normally block the changes which triggered by Visible set or VisualState changed.
        /// </summary>
        public int StateChangedBreakerLevel { get; set; }
        #endregion

        #region Constructors

        public SimpleUIEIViewModel
               (ModesContainer rootViewModel, SimpleUIProbeApplicationViewModel probeApplication)
            : base(rootViewModel)
        {
            // LiveView is the layout restored when the live visual returns to a live state; here
            // it is image plus text.
            LiveView = PanelViewModeEnum.Image_Text;
            ProbesPanel = new ProbesPanelViewModel(this, probeApplication);
        }

        #endregion

        #region Methods

        protected override void OnModeChanged()
        {
            base.OnModeChanged();

            // The type check guards the cast below. A mode whose visual is not an ILiveVisual
            // produces no state events for this panel.
            if (Mode != null && Mode.Visual is ILiveVisual)
            {
                // Subscribing only while the field is null stops the handler from being added
                // twice when OnModeChanged runs again.
                if (_liveVisual == null)
                {
                    _liveVisual = (ILiveVisual)Mode.Visual;
                     _liveVisual.StateChanged += OnLiveVisualStateChanged;
                }
            }
        }

        /// <summary>
        /// 模式显示和隐藏.
        /// </summary>
        /// <param name="sender">Mode.</param>
        /// <param name="e">Standard event args.</param>
        protected override void OnModeVisibleChanged(object sender, System.EventArgs e)
        {
            if (Mode != null)
            {
                // Enablement and visibility follow Mode.Visible even while the breaker is raised;
                // only State and NormalView are held back.
                IsEnabled = Mode.Visible;
                IsVisible = IsEnabled;

                if (StateChangedBreakerLevel == 0)
                {
                    if (IsVisible)
                    {
                        // On becoming visible, the freeze flag picks the layout: a frozen visual
                        // gets image/image with Freezed, and a live one gets image/text with Live.
                        if (Mode.Visual.IsFreezed)
                        {
                            NormalView = PanelViewModeEnum.Image_Image;
                            State = ModePanelStates.Freezed;
                        }
                        else
                        {
                            NormalView = PanelViewModeEnum.Image_Text;
                            State = ModePanelStates.Live;
                        }
                    }
                    else
                    {
                        State = ModePanelStates.Hidden;
                    }
                }
            }
        }

        private void OnLiveVisualStateChanged(object sender, EventArgs e)
        {
            if (StateChangedBreakerLevel == 0)
            {
                BaseState state = _liveVisual.State;

                // The tissue freeze and tissue updating states both count as live, so they keep
                // the panel in its Live layout rather than freezing it.
                if (state == VisualStates.Live || state == VisualStates.TissueFreeze ||
                    state == VisualStates.TissueUpdating)//TissueFreeze -> Live, TissueUpdating -> Live
                {
                    // A hidden panel stays Hidden here; only a visible one moves between Live and
                    // Freezed.
                    if (IsVisible)
                    {
                        NormalView = LiveView;
                        State = ModePanelStates.Live;
                    }
                }
                else if (state == VisualStates.FreezedCine || state == VisualStates.FreezedSingle)
                {
                    if (IsVisible)
                    {
                        NormalView = PanelViewModeEnum.Image_Image;
                        State = ModePanelStates.Freezed;
                    }
                }

                // Runs for every visual state, including states matched by neither branch,
                // whenever the breaker is down.
                UpdateControlState();
            }
        }

        public override void UpdateBottomKeys()//简洁模式底部六键的分布在这里设置
        {
            // The keys are rebuilt from scratch on each call, so a NormalView with no matching
            // case leaves the row empty.
            BottomKeys.Clear();

            List<NamedViewModelBase> temp = new List<NamedViewModelBase>();

            switch (NormalView)
            {
                case PanelViewModeEnum.Text_Text:
                case PanelViewModeEnum.Image_Image:
                    // Frozen layouts start with the visual's replay commands and then
                    // DynamicRange, so the key count depends on how many replay commands there
                    // are.
                    foreach (var command in Parent.Visual.ImageRePlayCommands)
                    {
                        temp.Add(command);
                    }

                    temp.Add(DynamicRange);//TissueColormap lost in simple mode.
                    break;

                case PanelViewModeEnum.Text_Image:
                case PanelViewModeEnum.Image_Text:
                    temp.Add(Frequency);//Frequency
                    break;

                // The image/wave layout fills six keys in order, with Frequency first and
                // Sensitivity last.
                case PanelViewModeEnum.Image_Wave:
                    temp.Add(Frequency);//Frequency
                    temp.Add(FocusPosition);//FocusAdjust
                    temp.Add(WinSize);//ROI_TRIM
                    temp.Add(OverLap);//ROI_OVERLAP
                    temp.Add(DynamicRange);//TissueColormap lost in simple mode.
                    temp.Add(Sensitivity);//CurveSet lost in simple mode.
                    break;

                default:
                    break;
            }

            BottomKeys.AddRange(temp);
        }

        /// <summary>
        /// Returns a disposable breaker bound to this view model, for use around work whose
        /// visibility or visual changes must not rewrite State.
        /// </summary>
        public IDisposable CreateStateChangedBreaker()
        {
            return new SimpleUIModeViewModelStateChangedBreaker(this);
        }

        public void ForceChangeState()
        {
            // Arguments do not matter
            int level = StateChangedBreakerLevel;
            // Zeroes the level for this one call so OnModeVisibleChanged may set State. For
            // example, a saved level of 2 becomes 0 during the call and 2 again afterwards.
            StateChangedBreakerLevel = 0;
            try
            {
                OnModeVisibleChanged(Mode, EventArgs.Empty);
            }
            finally
            {
                // Restoring the level in finally keeps outer breakers in force even if the refresh
                // throws.
                StateChangedBreakerLevel = level;
            }
        }
        #endregion
    }
}
