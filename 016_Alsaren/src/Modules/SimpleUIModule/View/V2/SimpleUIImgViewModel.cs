/*
 * Simple-mode panel for image-only modes that have no live visual to track. State and NormalView
 * come only from the mode's visibility, gated by StateChangedBreakerLevel, and ForceChangeState
 * reruns that check on demand. Description is held at a fixed upper-case value, no parameters are
 * preloaded, and the bottom row is six empty keys.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Infrastructure.Enums;
using System;

namespace Alsaren.Modules.SimpleUIModule.View.V2
{
    /// <summary>
    /// SimpleUIImgViewModel继承ModeViewModelBase，简洁模式用于B法超全图V2等新增的Mode
    /// </summary>
    public class SimpleUIImgViewModel : ModeViewModelBase, IStateChangedBreaker, IProbeAppControlHost
    {
        #region Properties

        /// <summary>
        /// Built in the constructor from this host and the probe application passed in.
        /// </summary>
        public ProbesPanelViewModel ProbesPanel { get; private set; }

        /// <summary>
        /// StateChangedBreakerLevel>0时不会由于OnModeVisibleChanged和OnLiveVisualStateChanged改变State.
        /// As State value is critical, we need normally block the changes which triggered by Visible set or VisualState changed.
        /// </summary>
        public int StateChangedBreakerLevel { get; set; }
        #endregion

        #region Constructors

        public SimpleUIImgViewModel
                        (ModesContainer rootViewModel, SimpleUIProbeApplicationViewModel probeApplication)
            : base(rootViewModel, "Image")
        {
            LiveView = PanelViewModeEnum.Image_Text;
            ProbesPanel = new ProbesPanelViewModel(this, probeApplication);
            // Called once here so Description is normalised at construction, not only after some
            // later change.
            OnDescriptionChanged();
        }

        #endregion

        #region Methods

        protected override void OnDescriptionChanged()
        {
            // Any other value is replaced. When the value already matches, only a change
            // notification is raised, so bindings still refresh.
            if (Description != "IMAGE")
            {
                Description = "IMAGE";
            }
            else
            {
                RaisePropertyChanged(() => Description);
            }
        }

        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            // Returns an empty list, so this mode preloads no parameter view models.
            return new List<NamedViewModelBase>();
        }

        public override void UpdateBottomKeys()
        {
            BottomKeys.Clear();
            // Six null placeholders keep the row at full size with every key blank, whatever
            // NormalView is.
            for (int i = 0; i < 6; i++)
            {
                BottomKeys.Add(null);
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
                // Enablement and visibility track Mode.Visible even while the breaker is raised.
                base.IsEnabled = Mode.Visible;
                IsVisible = IsEnabled;

                // With no live visual subscription, this visibility check is the only place this
                // panel sets State.
                if (StateChangedBreakerLevel == 0)
                {
                    if (IsVisible)
                    {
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

        /// <summary>
        /// Create a mode view model state changed breaker.
        /// Refer to the <see cref="StateChangedBreakerLevel"/> property for more detailed infomation.
        /// </summary>
        public IDisposable CreateStateChangedBreaker()
        {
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
            // Opens the gate for one call; for example, a level of 3 drops to 0, then returns to
            // 3.
            StateChangedBreakerLevel = 0;
            try
            {
                OnModeVisibleChanged(Mode, EventArgs.Empty);
            }
            finally
            {
                // Restoring in finally means a throwing refresh cannot leave the breaker
                // permanently lowered.
                StateChangedBreakerLevel = level;
            }
        }

        #endregion
    }
}
