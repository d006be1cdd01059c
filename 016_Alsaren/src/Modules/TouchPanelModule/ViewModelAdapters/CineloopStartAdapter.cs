/*
 * Lets a spin control move the custom start frame of the cine loop. It follows the active visual's
 * cine player and the visual. An Index write becomes a relative jump of the current frame, and
 * that frame is then copied into CustomizedStartFrame. Every frame change sets _jumpToCurrent, so
 * the first write afterwards commits the current frame as the start without stepping. A step that
 * would reach the custom end frame stops the current frame on the end frame and returns without
 * changing the start.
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
    class CineloopStartAdapter : IViewModelAdapter,IAccAdapter
    {
        private ICinePlayer _player;
        private IVisual _activeVisual;
        private readonly IProbeManager _probeManager;
        /// <summary>
        /// Set by each CurrentFrameChanged and cleared once a start frame is committed. While it is
        /// set, the next write uses a step of 0.
        /// </summary>
        private bool _jumpToCurrent = false;
        public int Index
        {
            get
            {
                // -1 when no player is attached.
                return _player != null ? _player.CustomizedStartFrame.Index : -1;
            }
            set
            {
                if (_player == null)
                    return;

                // Example: with the start at 20, a write of 18 gives a step of -2. If
                // _jumpToCurrent is set, the step becomes 0 and the start takes the current frame.
                int step = value - _player.CustomizedStartFrame.Index;
                if (_jumpToCurrent)
                {
                    //第一次跳到当前帧
                    step = 0;
                }
                AdjustStartFrame(step);
            }
        }

        public NamedViewModelBase TargetViewModel { get; set; }

        public CineloopStartAdapter()
        {
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            _probeManager.ScanImage.ActiveVisualChanged += OnActiveVisualChanged;
            OnActiveVisualChanged(null, null);
        }

        /// <summary>
        /// Shows "0", rebinds the player subscription only for a new player instance, always
        /// re-subscribes the visual, then applies the mode-change reset rule.
        /// </summary>
        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            if(TargetViewModel!=null)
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
            if (_player != null&&TargetViewModel!=null)
            {
                _player.Reset();
            }
        }

        /// <summary>
        /// Example: current frame 40, end 60, step 25. Since 65 is at least 60, FrameInterval
        /// becomes 20, the player jumps to frame 60, and the start is left unchanged. With step 5
        /// it jumps to 45, the start becomes a copy of frame 45, and the end stays at 60.
        /// </summary>
        private void AdjustStartFrame(int step)
        {
            if (_player != null)
            {
                _player.Pause();
                if (step != 0)
                {
                    // step为正是飞到前进方向的帧，为负飞到后退方向的帧            
                    _player.FrameInterval = step;
                    if (_player.CurrentFrame.Index + step >= _player.CustomizedEndFrame.Index)
                    {
                        _player.FrameInterval = _player.CustomizedEndFrame.Index - _player.CurrentFrame.Index;
                        _player.Jump();
                        return;
                    }
                    _player.Jump();
                }
                
                _player.CustomizedStartFrame = _player.CurrentFrame.Clone();
                // Keeps the end no earlier than the start by moving it to the same frame when
                // needed.
                if (_player.CustomizedEndFrame.Index < _player.CurrentFrame.Index)
                {
                    _player.CustomizedEndFrame = _player.CurrentFrame.Clone();
                }
                _jumpToCurrent = false;
            }
        }

        /// <summary>
        /// The flag is set even without a view model. The displayed text is the start-frame index,
        /// and a missing or negative index is shown as 0.
        /// </summary>
        private void OnCurrentFrameChanged(object sender, EventArgs e)
        {
            _jumpToCurrent = true;
            if (_player != null && TargetViewModel != null)
            {
                int index = _player.CustomizedStartFrame != null ? _player.CustomizedStartFrame.Index  : 0;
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
                // Passes 1 as the default here, where the end adapter passes 5 for the same key.
                return ResourceManager.GetValue<int>("Cineloop", "CineLoopStartEndSpinKeyAccFactor", 1);
            }
        }
        /// <summary>
        /// 获取或设置当旋钮转动多少格时进行一次滚动条跳转
        /// </summary>
        /// <value>The index of the jump.</value>
        public int AccIntervals
        {
            get {
                // Passes 20 as the default to ResourceManager.
                return ResourceManager.GetValue<int>("Cineloop", "CineLoopStartEndSpinKeyAccIntervals", 20);
            }
        }

        #endregion
    }
}
