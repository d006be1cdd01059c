/*
 * Lets a spin control move the custom end frame of the cine loop. It tracks the active visual's
 * cine player and the visual just as the frame-step adapter does. An Index write becomes a
 * relative jump of the current frame, and that frame is then copied into CustomizedEndFrame. Every
 * frame change sets _jumpToCurrent, so the first write afterwards pins the end frame to the
 * current frame without stepping. A step that would reach the custom start frame stops the current
 * frame there and returns without changing the end frame.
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
    class CineloopEndAdapter : IViewModelAdapter,IAccAdapter
    {
        private ICinePlayer _player;
        private IVisual _activeVisual;
        private readonly IProbeManager _probeManager;
        /// <summary>
        /// Set by every CurrentFrameChanged and cleared once an end frame is committed. While it is
        /// set, the next Index write uses a step of 0.
        /// </summary>
        private bool _jumpToCurrent = false;

        public int Index
        {
            get
            {
                // -1 signals that no player is attached.
                return _player != null ? _player.CustomizedEndFrame.Index : -1;
            }
            // Example: with the end at 50, a write of 53 gives a step of 3. If _jumpToCurrent is
            // set, the step becomes 0 and the end frame simply takes the current frame.
            set
            {
                if (_player == null)
                    return;

                int step = value - _player.CustomizedEndFrame.Index;
                if (_jumpToCurrent)
                {
                    //第一次跳到当前帧
                    step = 0;
                }
                AdjustEndFrame(step);
            }
        }

        public NamedViewModelBase TargetViewModel { get; set; }

        public CineloopEndAdapter()
        {
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            _probeManager.ScanImage.ActiveVisualChanged += OnActiveVisualChanged;
            OnActiveVisualChanged(null, null);
        }

        /// <summary>
        /// Uses the same rebinding order as the other cine adapters: show "0", swap the player
        /// subscription only for a new player instance, always re-subscribe the visual, then run
        /// the mode handler.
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

        private void OnActiveModeChanged(object sender, EventArgs e)
        {
            if (_player != null && TargetViewModel != null)
            {
                _player.Reset();
            }
        }

        
        /// <summary>
        /// Example: current frame 40, start 30, step -12. Since 40-12=28 is at most 30,
        /// FrameInterval becomes 30-40=-10, the player jumps to frame 30, and the method returns
        /// without touching the end frame or the flag. With step -5 it jumps to 35, the end frame
        /// becomes a copy of frame 35, and the start stays at 30.
        /// </summary>
        private void AdjustEndFrame(int step)
        {
            if (_player != null)
            {
                _player.Pause();
                if (step != 0)
                {
                    //step为正是飞到前进方向的帧，为负飞到后退方向的帧            
                    _player.FrameInterval = step;
                    if (_player.CurrentFrame.Index + step <= _player.CustomizedStartFrame.Index)
                    {
                        _player.FrameInterval = _player.CustomizedStartFrame.Index - _player.CurrentFrame.Index;
                        _player.Jump();
                        return;
                    }      
                    _player.Jump();
                }
              
                
                _player.CustomizedEndFrame = _player.CurrentFrame.Clone();
                // Keeps the start no later than the end: if the start lies past the new end, it is
                // moved to the same frame.
                if (_player.CustomizedStartFrame.Index > _player.CurrentFrame.Index )
                {
                    _player.CustomizedStartFrame = _player.CurrentFrame.Clone();
                }
                _jumpToCurrent = false;
            }
        }

        /// <summary>
        /// The flag is set even when no view model is attached. The displayed text is the end-frame
        /// index, and a missing or negative index is shown as 0.
        /// </summary>
        private void OnCurrentFrameChanged(object sender, EventArgs e)
        {
            _jumpToCurrent = true;
            if (_player != null && TargetViewModel != null)
            {
                int index = _player.CustomizedEndFrame != null ? _player.CustomizedEndFrame.Index : 0;
                if (index < 0 || index >= Int32.MaxValue) index = 0;

                TargetViewModel.UpdateValue(index.ToString(CultureInfo.InvariantCulture), this.Index);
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
                // Reads the same resource key as the start adapter but passes 5 as the default,
                // where the start adapter passes 1.
                return ResourceManager.GetValue<int>("Cineloop", "CineLoopStartEndSpinKeyAccFactor", 5);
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
                return ResourceManager.GetValue<int>("Cineloop", "CineLoopStartEndSpinKeyAccIntervals", 20);
            }
        }

        #endregion
    }
}
