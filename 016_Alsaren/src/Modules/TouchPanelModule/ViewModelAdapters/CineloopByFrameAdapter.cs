/*
 * Drives cine-loop playback one frame step at a time from a touch-panel spin control. It follows
 * the scan image's active visual and keeps subscriptions to that visual's cine player (frame
 * changes) and to the visual itself (mode changes), moving them when the active visual changes.
 * Writing Index turns the difference from the last known frame into a paused jump of that many
 * frames. Each frame change reported by the player writes the real frame index back into _index
 * and into the view model. Acceleration settings for the spin key are read from the "Cineloop"
 * resource section.
 */
using System;
using System.Globalization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl;
using Alsaren.Models.Base.Parameters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    class CineloopByFrameAdapter : IViewModelAdapter,IAccAdapter
    {
        private ICinePlayer _player;
        private IVisual _activeVisual;
        private readonly IProbeManager _probeManager;
        /// <summary>
        /// Last frame index known to the adapter. Index writes update it, and the player's
        /// CurrentFrameChanged overwrites it, so the next step is measured from the actual frame.
        /// </summary>
        private int _index;

        public int Index
        {
            get { return _index; }
            // Example: with _index at 10, writing 13 gives a step of 3, sets _index to 13 and
            // jumps three frames forward; writing 7 afterwards jumps six frames back. Writes are
            // ignored while no player is attached, and _index then stays unchanged.
            set
            {
                if (_index == value)
                    return;

                if (_player == null)
                    return;

                int step = value - _index;
                _index += step;

                ReplayByFrame(step);
            }
        }

        public NamedViewModelBase TargetViewModel { get; set; }

        /// <summary>
        /// The call with null arguments binds the current player and visual right away instead of
        /// waiting for the first ActiveVisualChanged event.
        /// </summary>
        public CineloopByFrameAdapter()
        {
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            _probeManager.ScanImage.ActiveVisualChanged += OnActiveVisualChanged;
            OnActiveVisualChanged(null, null);
        }

        /// <summary>
        /// Resets the displayed value to "0" first. The player subscription is rewired only when
        /// the player instance differs, so the same player is not subscribed twice. The visual
        /// subscription is always removed and added again. The method ends by running the
        /// mode-change handler so the reset rule applies to the new visual immediately.
        /// </summary>
        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            if (TargetViewModel != null)
            {
                TargetViewModel.UpdateValue("0", this.Index);
            }

            ICinePlayer newPlayer = _probeManager.ScanImage.ActiveVisual.CinePlayer;
            if (_player != newPlayer)
            {
                if (_player != null)
                {
                    _player.CurrentFrameChanged -= OnCurrentFrameChanged;
                }
                _player = newPlayer;
                if (_player != null)
                {
                    _player.CurrentFrameChanged += OnCurrentFrameChanged;
                }
            }

            IVisual newVisual = _probeManager.ScanImage.ActiveVisual;
            if (_activeVisual != null)
            {
                _activeVisual.ActiveModeChanged -= OnActiveModeChanged;
            }
            _activeVisual = newVisual;
            if (_activeVisual != null)
            {
                _activeVisual.ActiveModeChanged += OnActiveModeChanged;
            }
            OnActiveModeChanged(_activeVisual, EventArgs.Empty);
        }

        /// <summary>
        /// Resets the player only once a view model is attached, so running this during
        /// construction leaves playback untouched.
        /// </summary>
        private void OnActiveModeChanged(object sender, EventArgs e)
        {
            if (_player != null && TargetViewModel != null)
            {
                _player.Reset();
            }
        }

        /// <summary>
        /// Pauses playback, passes the signed step through FrameInterval, then calls Jump.
        /// </summary>
        private void ReplayByFrame(int step)
        {
            if (_player != null)
            {
                _player.Pause();
                _player.FrameInterval = step;
                _player.Jump();
            }
        }

        private void OnCurrentFrameChanged(object sender, EventArgs e)
        {
            if (_player != null)
            {
                int index = _player.CurrentFrame != null ? _player.CurrentFrame.Index : 0;
                // A missing frame reads as 0, and a negative frame index is forced to 0.
                if (index < 0 || index >= Int32.MaxValue) index = 0;
                this._index = index;
                if (TargetViewModel != null)
                {
                    TargetViewModel.UpdateValue(index.ToString(CultureInfo.InvariantCulture), this.Index);
                }
            }
        }

        #region Implementation of IAccAdapter

        /// <summary>
        /// 获取或设置加速因子系数
        /// </summary>
        /// <value>The index of the acc.</value>
        public float AccFactor
        {
            get
            {
                // Passes 1 as the default to ResourceManager; the int result is widened to float.
                return ResourceManager.GetValue<int>("Cineloop", "FrameSpinKeyAccFactor", 1);
            }
        }
        /// <summary>
        /// 获取或设置当旋钮转动多少格时进行一次滚动条跳转
        /// </summary>
        /// <value>The index of the jump.</value>
        public int AccIntervals
        {
            get
            {
                // Passes 20 as the default to ResourceManager.
                return ResourceManager.GetValue<int>("Cineloop", "FrameSpinKeyAccIntervals", 20);
            }
        }

        #endregion
    }
}
