/*
 * Keeps the simple-mode blood-flow panel in step with its mode. State and NormalView are derived
 * from the mode's visibility and from its live visual's state events, both gated by
 * StateChangedBreakerLevel. The bottom key row is rebuilt from NormalView with flow controls such
 * as PRF, WallFilter and PacketSize. OnModeChanged must see a mode with an ILiveVisual before any
 * visual state change reaches this panel. ForceChangeState briefly drops the gate to resync State
 * from the current freeze flag.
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
    /// SimpleUIFlowViewModel继承FlowViewModel，简洁模式用于B法的runtime instace.
    /// </summary>
    public class SimpleUIFlowViewModel : FlowViewModel, IStateChangedBreaker, IProbeAppControlHost
    {
        /// <summary>
        /// Set once, from the first mode whose visual is live. It is read by the state handler and
        /// guards against a second subscription.
        /// </summary>
        private ILiveVisual _liveVisual;

        public ProbesPanelViewModel ProbesPanel { get; private set; }

        /// <summary>
        /// Forwards to ProbesPanel.Save, so it works only once the constructor has created the
        /// probes panel.
        /// </summary>
        public ButtonCommand Save { get { return ProbesPanel.Save; } }
        
        /// <summary>
        /// StateChangedBreakerLevel>0时不会由于OnModeVisibleChanged和OnLiveVisualStateChanged改变State.
        /// As State value is critical, we need normally block the changes which triggered by Visible set or VisualState changed.
        /// </summary>
        public int StateChangedBreakerLevel { get; set; }

        public SimpleUIFlowViewModel(ModesContainer rootViewModel, SimpleUIProbeApplicationViewModel probeApplication)
            : base(rootViewModel)
        {
            // The layout to return to when the visual goes live again.
            LiveView = PanelViewModeEnum.Image_Text;
            ProbesPanel = new ProbesPanelViewModel(this, probeApplication);
        }

        protected override void OnModeChanged()
        {
            base.OnModeChanged();

            if (Mode != null && Mode.Visual is ILiveVisual)
            {
                // The null check means only the first live visual is subscribed, so repeated mode
                // changes never attach the handler twice.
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
                //ConvexRectFlowView View渲染需要IsEnabled属性值
                IsEnabled = Mode.Visible;
                IsVisible = IsEnabled;

                // Below this point runs only when no breaker is active; IsEnabled and IsVisible
                // above are updated regardless.
                if (StateChangedBreakerLevel == 0)
                {
                    if (IsVisible)
                    {
                        // A visual that is frozen at the moment it is shown puts the panel
                        // straight into Freezed with the image/image layout.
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

                // Tissue freeze and tissue updating are treated as live, so neither of them moves
                // the panel to Freezed.
                if (state == VisualStates.Live || state == VisualStates.TissueFreeze ||
                    state == VisualStates.TissueUpdating)//TissueFreeze -> Live, TissueUpdating -> Live
                {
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

                // Called for any visual state while the gate is open, even when State was left
                // unchanged.
                UpdateControlState();
            }
        }

        public override void UpdateBottomKeys()
        {
            // Clearing first means the row holds only what this call adds; an unmatched NormalView
            // leaves it empty.
            BottomKeys.Clear();

            List<NamedViewModelBase> temp = new List<NamedViewModelBase>();

            switch (NormalView)
            {
                case PanelViewModeEnum.Text_Text:
                case PanelViewModeEnum.Image_Image:
                    // Frozen layouts lead with the replay commands, so ColorLevel's position
                    // shifts with their count.
                    foreach (var command in Parent.Visual.ImageRePlayCommands)
                    {
                        temp.Add(command);
                    }
                    temp.Add(ColorLevel);//Custom B color level
                    break;

                case PanelViewModeEnum.Text_Image:
                case PanelViewModeEnum.Image_Text:
                    // A null entry reserves an empty slot, so PRF lands in the second key.
                    temp.Add(null);//preset
                    temp.Add(PRF);//PRF
                    break;

                // The image/wave layout fills six keys, from Frequency through Sensitivity.
                case PanelViewModeEnum.Image_Wave:
                    temp.Add(Frequency); //Frequency
                    temp.Add(PRF);//PRF
                    temp.Add(WallFilter);//WallFilter
                    temp.Add(PacketSize);//PacketSize
                    temp.Add(ColorLevel);//Custom B color level
                    temp.Add(Sensitivity);//Sensitivity
                    break;
                default:
                    break;
            }

            BottomKeys.AddRange(temp);
        }

        public IDisposable CreateStateChangedBreaker()
        {
            // Gives callers a disposable breaker tied to this view model, to hold back visibility-
            // and visual-driven State changes while they work.
            return new SimpleUIModeViewModelStateChangedBreaker(this);
        }

        public void ForceChangeState()
        {
            // Arguments do not matter
            int level = StateChangedBreakerLevel;
            // The gate is dropped only for this call: a saved level of 1 becomes 0 while
            // OnModeVisibleChanged runs, then 1 again.
            StateChangedBreakerLevel = 0;
            try
            {
                OnModeVisibleChanged(Mode, EventArgs.Empty);
            }
            finally
            {
                // The finally block restores the saved level even if the refresh throws, so
                // enclosing breakers keep working.
                StateChangedBreakerLevel = level;
            }
        }
    }
}
