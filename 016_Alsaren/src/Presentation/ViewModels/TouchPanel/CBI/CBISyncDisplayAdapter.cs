/*
 * Exposes the on/off state of the live visual's CBISyncDisplayFunction as a 0/1 index for a
 * touch-panel view model, and pushes that index to TargetViewModel whenever the function raises
 * StateChanged. The function is looked up once, in the constructor, from the probe manager's live
 * visual. If the service or the function is absent, every Index read returns 0 and every write is
 * ignored.
 */
using Alsaren.Models.SpecificImpl.Modes;
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Models.SpecificImpl.Functions.CBISync;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI
{
    public class CBISyncDisplayAdapter : IViewModelAdapter
    {
        private readonly CBISyncDisplayFunction _cbiSyncDisplayFunction;
        private NamedViewModelBase _targetViewModel;
 
     public NamedViewModelBase TargetViewModel { get; set; }
  
        public int Index
        {
            get
            {
                if (_cbiSyncDisplayFunction == null)
                {
                    return 0;
                }
                else
                    return _cbiSyncDisplayFunction.Running ? 1 : 0;
            }
            set
            {
                if (_cbiSyncDisplayFunction != null)
                {
                  
                    // Any value above zero turns the function on. For example, 2 sets Running true
                    // but takes the else branch below, because the special branch only matches
                    // exactly 1.
                    var therapyMode = _cbiSyncDisplayFunction.Visual.Flow as TherapyIMode;
                  
                    // When TherapyIMode is shown and sync is being turned on, the mode is hidden
                    // first and shown again only after Running is true, so the mode reappears with
                    // sync already running.
                    if (therapyMode != null && therapyMode.Visible && value == 1)
                    {
                        therapyMode.Visible = false;
                        _cbiSyncDisplayFunction.Running = true;
                        therapyMode.Visible = true; 
                    }
                    else
                    {
                        
                        _cbiSyncDisplayFunction.Running = value>0;
                    }
                }
            }
        }

        public bool Running
        {
            get { return _cbiSyncDisplayFunction.Running; }
        }

        public CBISyncDisplayAdapter()
        {
            var imageProvider = ServiceManager.Instance.GetService<IProbeManager>();
            if (imageProvider != null)
            {
                var liveVisual = imageProvider.ScanImage.LiveVisual;
                _cbiSyncDisplayFunction = liveVisual.SupportedFunctions.TryGetItem("CBISyncDisplayFunction") as CBISyncDisplayFunction;
                if (_cbiSyncDisplayFunction != null)
                {
                  // The handler forwards each state change of the function to TargetViewModel.
                  _cbiSyncDisplayFunction.StateChanged+= OnCBISyncStateChanged;
                }
            }
        }

        void OnCBISyncStateChanged(object sender, EventArgs e)
        {
            // State changes raised before a target view model is assigned are dropped; a later
            // Index read still reports the current state.
            if (TargetViewModel != null)
            {
                TargetViewModel.UpdateValue(null, Running ? 1 : 0);
            }
        }
    }
}
