/*
 * Keeps the simple-mode M-mode panel in step with its mode. Panel State and NormalView follow both
 * the mode's visibility and its live visual's state events, and both are blocked while
 * StateChangedBreakerLevel is above zero. The bottom row uses sweep, dynamic range and sharpen
 * controls. Live and frozen layouts share one key set, with null gaps, while the image/wave layout
 * uses another. ForceChangeState reapplies the visibility logic with the gate briefly opened.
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
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.SimpleUIModule.View.V2
{
    /// <summary>
    /// SimpleUIMModeViewModel继承MModeViewModel，简洁模式用于MMode的runtime ViewModel instance.
    /// </summary>
    public class SimpleUIMModeViewModel : MModeViewModel, IStateChangedBreaker, IProbeAppControlHost
    {
        /// <summary>
        /// The first live visual found in OnModeChanged. Its State drives the handler, and its
        /// non-null value prevents a second subscription.
        /// </summary>
        private ILiveVisual _liveVisual;

        public ProbesPanelViewModel ProbesPanel { get; private set; }

        /// <summary>
        /// Delegates to the probes panel's Save command, which exists once the constructor has run.
        /// </summary>
        public ButtonCommand Save { get { return ProbesPanel.Save; } }

        /// <summary>
        /// StateChangedBreakerLevel>0时不会由于OnModeVisibleChanged和OnLiveVisualStateChanged改变State.
        /// As State value is critical, we need normally block the changes which triggered by Visible set or VisualState changed.
        /// </summary>
        public int StateChangedBreakerLevel { get; set; }

        public SimpleUIMModeViewModel(ModesContainer rootViewModel, SimpleUIProbeApplicationViewModel probeApplication)
            : base(rootViewModel)
        {
            // The layout restored when the visual reports a live state.
            LiveView = PanelViewModeEnum.Image_Text;
            ProbesPanel = new ProbesPanelViewModel(this, probeApplication);
        }

        protected override void OnModeChanged()
        {
            base.OnModeChanged();

            if (Mode != null && Mode.Visual is ILiveVisual)
            {
                // Only the first live visual is hooked, so calling OnModeChanged again does not
                // add a duplicate handler.
                if (_liveVisual == null)
                {
                    _liveVisual = (ILiveVisual)Mode.Visual;
                    _liveVisual.StateChanged += OnLiveVisualStateChanged;
                }
            }
        }

        protected override void OnModeVisibleChanged(object sender, EventArgs e)
        {
            if (Mode != null)
            {
                // Enablement follows Mode.Visible even when the breaker is raised, so a hidden
                // mode still disables the panel.
                base.IsEnabled = Mode.Visible;
                IsVisible = IsEnabled;

                if (StateChangedBreakerLevel == 0)
                {
                    if (IsVisible)
                    {
                        // A visual already frozen when shown gives image/image and Freezed;
                        // otherwise image/text and Live.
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

                // The two tissue states count as live here, so they never switch this panel to
                // Freezed.
                if (state == VisualStates.Live || state == VisualStates.TissueFreeze ||
                    state == VisualStates.TissueUpdating)//TissueFreeze -> Live, TissueUpdating -> Live
                {
                    // A hidden panel keeps Hidden instead of taking Live or Freezed.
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

                // Refreshes control state for every visual state while the gate is open, whether
                // or not State changed.
                UpdateControlState();
            }
        }

        public override void UpdateBottomKeys()//简洁模式底部六键的分布在这里设置
        {
            // The row is rebuilt each call; a NormalView outside the listed cases leaves it empty.
            BottomKeys.Clear();

            List<NamedViewModelBase> temp = new List<NamedViewModelBase>();

            switch (NormalView)
            {
                // All four text/image combinations share one six-slot layout. Three null slots
                // keep SweepSpeed, DynamicRange and VSharpen in the second, fourth and sixth keys.
                case PanelViewModeEnum.Text_Text:
                case PanelViewModeEnum.Image_Image:
                case PanelViewModeEnum.Text_Image:
                case PanelViewModeEnum.Image_Text:
                    temp.Add(null);//preset
                    temp.Add(SweepSpeed);//SweepSpeed
                    temp.Add(null);//Dyn
                    temp.Add(DynamicRange);//DynRange
                    temp.Add(null);//Gray
                    temp.Add(VSharpen);
                    break;

                // Image/wave fills five keys with no placeholders, so the sixth slot is left
                // absent rather than null.
                case PanelViewModeEnum.Image_Wave:
                    temp.Add(DynamicRange);//Dyn
                    temp.Add(AcousticPower);//AcousticPower
                    temp.Add(SweepSpeed);//SweepSpeed
                    temp.Add(GrayFilter);//Gray
                    temp.Add(VSharpen);//Sharpn lost in simple mode.
                    break;
                default:
                    break;
            }

            BottomKeys.AddRange(temp);
        }

        public IDisposable CreateStateChangedBreaker()
        {
            // Hands out a disposable breaker bound to this instance, to hold off visibility- and
            // visual-driven State changes during a caller's work.
            return new SimpleUIModeViewModelStateChangedBreaker(this);
        }

        public void ForceChangeState()
        {
            // Arguments do not matter
            int level = StateChangedBreakerLevel;
            // Zeroes the gate for this single call; a saved level of 2 becomes 0 and is put back
            // to 2 afterwards.
            StateChangedBreakerLevel = 0;
            try
            {
                OnModeVisibleChanged(Mode, EventArgs.Empty);
            }
            finally
            {
                // Putting the level back in finally keeps enclosing breakers effective even if the
                // refresh throws.
                StateChangedBreakerLevel = level;
            }
        }
    }
}
