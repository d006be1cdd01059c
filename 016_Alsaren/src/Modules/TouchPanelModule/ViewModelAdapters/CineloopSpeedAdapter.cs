/*
 * Maps a spin control to the playback speed of the active visual's cine player. It rebinds to the
 * player and the visual whenever the scan image's active visual changes, and resets the player on
 * mode changes once a view model is attached. Changing the speed also starts playback. Each frame
 * change refreshes the view model with the player's SpeedValue as a whole percentage.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl;
using Alsaren.Models.Base.Parameters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    class CineloopSpeedAdapter : IViewModelAdapter
    {
        private ICinePlayer _player;
        private IVisual _activeVisual;
        private readonly IProbeManager _probeManager;

        public int Index
        {
            // -1 marks that no player is attached.
            get { return _player != null ? _player.Speed : -1; }
            // Play is called before the new speed is applied, and only when the value differs.
            // Writing the current speed therefore neither starts playback nor touches the player.
            set
            {
                if (_player != null)
                {
                    if (_player.Speed != value)
                    {
                        _player.Play();
                        _player.Speed = value;
                    }
                }
            }
        }

        public NamedViewModelBase TargetViewModel { get; set; }

        public CineloopSpeedAdapter()
        {
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            _probeManager.ScanImage.ActiveVisualChanged += OnActiveVisualChanged;
            OnActiveVisualChanged(null, null);
        }

        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            if (TargetViewModel != null)
            {
                // Shows "100%" as placeholder text while rebinding, before the real speed arrives
                // with the next frame change.
                TargetViewModel.UpdateValue("100%", this.Index);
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
        /// Resets the player only when a view model is attached, so the call from the constructor
        /// leaves playback untouched.
        /// </summary>
        private void OnActiveModeChanged(object sender, EventArgs e)
        {
            if (_player != null && TargetViewModel != null)
            {
                _player.Reset();
            }
        }

        private void OnCurrentFrameChanged(object sender, EventArgs e)
        {
            if (_player != null && TargetViewModel != null)
            {
                // SpeedValue is scaled by 100 and cast to int, which drops the fraction: 0.5 shows
                // "50%" and 1.256 shows "125%".
                string value = string.Format("{0}%", (int)(_player.SpeedValue * 100));
                TargetViewModel.UpdateValue(value, this.Index);
            }
        }
    }
}
