/*
 * Shows and sets whether the active visual's cine loop is playing. Index reads 1 only when the
 * active visual is in the FreezedCine state. Writing a positive value plays the active player, and
 * zero or less pauses it. The view model is refreshed when the active visual's state changes, or
 * when an image-area change adds the area that is currently active.
 */
using System;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    class CineloopSwitchAdapter : IViewModelAdapter
    {
        private readonly IProbeManager _probeManager;

        public int Index
        {
            // Evaluated against the current active visual on every read; nothing is cached.
            get { return _probeManager.ScanImage.ActiveVisual.State == VisualStates.FreezedCine ? 1 : 0; }
            // Looks up the player on each write, and does nothing when the active visual has no
            // player.
            set
            {
                ICinePlayer player = _probeManager.ScanImage.ActiveVisual.CinePlayer;
                if (player != null)
                {
                    if (value > 0)
                    {
                        player.Play();
                    }
                    else
                    {
                        player.Pause();
                    }
                }
            }
        }

        public NamedViewModelBase TargetViewModel { get; set; }


        public CineloopSwitchAdapter(IProbeManager probeManager)
        {
            _probeManager = probeManager;
            probeManager.ScanImage.ActiveVisualStateChanged += OnScanImageActiveVisualStateChanged;
            probeManager.ScanImage.ImageAreaContentChanged += OnScanImageDisplayImageChanged;
        }

        /// <summary>
        /// Only added areas that equal the active image area trigger a refresh; removed areas are
        /// ignored.
        /// </summary>
        private void OnScanImageDisplayImageChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            foreach (var screen in e.AddedItems)
            {
                if (screen == _probeManager.ScanImage.ActiveImageArea)
                {
                    TargetViewModel.UpdateValue(null, this.Index);
                }
            }
        }

        private void OnScanImageActiveVisualStateChanged(object sender, EventArgs eventArgs)
        {
            TargetViewModel.UpdateValue(null, this.Index);
        }
    }
}
