/*
 * Keeps the simple-mode tissue panel in step with its mode. Its starting state depends on whether
 * the probe manager has an active slot. After that, State and NormalView follow the mode's
 * visibility and its live visual's state events, both gated by StateChangedBreakerLevel. The
 * bottom row is rebuilt from NormalView using focus, frequency, density and sharpen controls.
 * ForceChangeState reapplies the visibility rules with the gate opened for one call.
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
    /// SimpleUITissueViewModel继承TissueViewModel，简洁模式用于组织伪彩B法的runtime instance.
    /// </summary>
    public class SimpleUITissueViewModel : TissueViewModel, IStateChangedBreaker, IProbeAppControlHost
    {
        /// <summary>
        /// The first mode visual that is live. The state handler reads it, and its presence stops
        /// OnModeChanged from subscribing again.
        /// </summary>
        private ILiveVisual _liveVisual;

        #region Properties

        public ProbesPanelViewModel ProbesPanel { get; private set; }

        /// <summary>
        /// Forwards to ProbesPanel.Save; valid once the constructor has created the probes panel.
        /// </summary>
        public ButtonCommand Save { get { return ProbesPanel.Save; } }

        /// <summary>
        /// StateChangedBreakerLevel>0时不会由于OnModeVisibleChanged和OnLiveVisualStateChanged改变State.
        /// As State value is critical, we need normally block the changes which triggered by Visible set or VisualState changed.
        /// </summary>
        public int StateChangedBreakerLevel { get; set; }
        #endregion

        #region Constructors

        public SimpleUITissueViewModel
                        (ModesContainer rootViewModel, SimpleUIProbeApplicationViewModel probeApplication)
            : base(rootViewModel)
        {
            // Reads the probe manager from the service locator at construction to choose the
            // starting state.
            IProbeManager probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            // With no active probe slot there is nothing to image live, so the panel starts
            // Freezed and LiveView keeps its inherited value.
            if (probeManager.ActiveSlot == null)
            {
                State = ModePanelStates.Freezed;
            }
            else
            {
                // With a probe present, a return to live uses the image/text layout.
                LiveView = PanelViewModeEnum.Image_Text;
            }

            // The probes panel is created after the state choice, in both branches.
            ProbesPanel = new ProbesPanelViewModel(this, probeApplication);
        }

        #endregion

        #region Methods

        protected override void OnModeChanged()
        {
            base.OnModeChanged();

            if (Mode != null && Mode.Visual is ILiveVisual)
            {
                // Subscribing only while the field is null keeps one handler per instance, however
                // often the mode changes.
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
                // IsEnabled and IsVisible follow Mode.Visible even while a breaker is held; only
                // State and NormalView wait for the gate.
                base.IsEnabled = Mode.Visible;
                IsVisible = IsEnabled;

                if (StateChangedBreakerLevel == 0)
                {
                    if (IsVisible)
                    {
                        // Being shown while already frozen goes straight to Freezed with
                        // image/image; a live visual gives Live with image/text.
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

                // Tissue freeze and tissue updating are treated as live, so either keeps the panel
                // in its Live layout.
                if (state == VisualStates.Live || state == VisualStates.TissueFreeze ||
                    state == VisualStates.TissueUpdating)//TissueFreeze -> Live, TissueUpdating -> Live
                {
                    // While hidden, the panel keeps Hidden and only control state is refreshed.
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

                // Runs for every visual state while the gate is open, including states neither
                // branch handles.
                UpdateControlState();
            }
        }

        public override void UpdateBottomKeys()//简洁模式底部六键的分布在这里设置
        {
            // Starting from an empty row means an unmatched NormalView produces no keys at all.
            BottomKeys.Clear();

            List<NamedViewModelBase> temp = new List<NamedViewModelBase>();

            switch (NormalView)
            {
                case PanelViewModeEnum.Text_Text:
                case PanelViewModeEnum.Image_Image:
                    // Frozen layouts begin with the replay commands, followed by DynamicRange and
                    // VSharpen, so the total is the replay count plus two.
                    foreach (var command in Parent.Visual.ImageRePlayCommands)
                    {
                        temp.Add(command);
                    }

                    temp.Add(DynamicRange);//TissueColormap lost in simple mode.
                    temp.Add(VSharpen);//Sharpn lost in simple mode.
                    break;

                case PanelViewModeEnum.Text_Image:
                case PanelViewModeEnum.Image_Text:
                    // The live layouts show two keys: Frequency, then FocusPosition.
                    temp.Add(Frequency);//Frequency
                    temp.Add(FocusPosition);//FocusAdjust
                    break;

                case PanelViewModeEnum.Image_Wave:
                    // Image/wave fills all six keys, from Frequency through VSharpen.
                    temp.Add(Frequency);//Frequency
                    temp.Add(FocusPosition);//FocusAdjust
                    temp.Add(FocusNumber);//展宽模式
                    temp.Add(DynamicRange);//TissueColormap lost in simple mode.
                    temp.Add(LineDensity);//CurveSet lost in simple mode.
                    temp.Add(VSharpen);//Sharpn lost in simple mode.
                    break;

                default:
                    break;
            }
            BottomKeys.AddRange(temp);
        }
        

        /// <summary>
        /// Create a mode view model state changed breaker.
        /// Refer to the <see cref="StateChangedBreakerLevel"/> property for more detailed infomation.
        /// </summary>
        public IDisposable CreateStateChangedBreaker()
        {
            // Returns a disposable breaker tied to this view model, to keep visibility- and
            // visual-driven changes from rewriting State while it is held.
            return new SimpleUIModeViewModelStateChangedBreaker(this);
        }

        /// <summary>
        /// Mode的Visible属性没有变化时，强制用当前的Visual的冻结/非冻结状态，恢复当前的State和NormalView。用于处理优先级更高的客户端的状态
        /// Warn: 注意，不应在父客户端不再处于前端时调用，不正确的调用也可能会影响父客户端应有的表现，影响简洁模式的正确恢复
        /// </summary>
        public void ForceChangeState()
        {
            // Arguments do not matter
            int level = StateChangedBreakerLevel;
            // The gate is opened just for this call: a saved level of 1 becomes 0 during it and 1
            // again afterwards.
            StateChangedBreakerLevel = 0;
            try
            {
                OnModeVisibleChanged(Mode, EventArgs.Empty);
            }
            finally
            {
                // The finally block guarantees the saved level comes back even if
                // OnModeVisibleChanged throws.
                StateChangedBreakerLevel = level;
            }
        }

        #endregion
    }
}
