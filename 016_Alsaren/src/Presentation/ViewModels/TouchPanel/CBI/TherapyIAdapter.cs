/*
 * Mirrors whether the live visual's TherapyIMode is visible as a 0/1 index for a touch-panel view
 * model, and lets the view model show or hide that mode. Initialize finds the mode and subscribes
 * to its VisibleChanged event, whose handler pushes the new index to TargetViewModel; UnIntialize
 * removes that subscription. Until Initialize has found a mode, Index reads 0 and writes are
 * ignored.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Visuals;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Models.SpecificImpl.Functions.CBISync;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI
{
    internal class TherapyIAdapter : IViewModelAdapter
    {
        #region Private Members
        TherapyIMode _therapyIMode;
        private readonly CBISyncDisplayFunction _cbiSyncDisplayFunction;
        #endregion
       public NamedViewModelBase TargetViewModel
        {
            get;
            set;
        }

       public int Index
       {
           get
           {
               if (_therapyIMode == null)
               {
                   return 0;
               }
               else
                   return _therapyIMode.Visible ? 1 : 0; 
           }
           // Any value above zero shows the mode; zero or below hides it.
           set 
           {
               if (_therapyIMode != null)
               {
                   _therapyIMode.Visible = value>0;
               }
           }
       }

        public TherapyIAdapter()
        {
            var imageProvider = ServiceManager.Instance.GetService<IProbeManager>();
            if (imageProvider != null)
            {
                var liveVisual = imageProvider.ScanImage.LiveVisual;
                // Only the CBISyncDisplayFunction lookup happens here; the therapy mode is
                // resolved later, in Initialize.
                _cbiSyncDisplayFunction = liveVisual.SupportedFunctions.TryGetItem("CBISyncDisplayFunction") as CBISyncDisplayFunction;
            }
        }

        #region Public Functions
        /// <summary>
        /// Each call adds a handler and each UnIntialize call removes one, so calling Initialize
        /// twice without UnIntialize makes the handler run twice per change.
        /// </summary>
        internal void Initialize()
        {
            var imageProvider = ServiceManager.Instance.GetService<IProbeManager>();
            if (imageProvider != null)
            {
                // The explicit cast throws if LiveVisual is not an ILiveVisual; the null check
                // below covers only a null visual.
                var liveVisual = (ILiveVisual)imageProvider.ScanImage.LiveVisual;
                if (liveVisual != null)
                {
                    // The first TherapyIMode among the available modes is used; if there is none,
                    // the adapter stays inactive.
                    _therapyIMode =  liveVisual.AvailableModes.FirstOrDefault(x => x is TherapyIMode) as TherapyIMode;
                    if (_therapyIMode != null)
                        _therapyIMode.VisibleChanged += OnTherapyModeVisibleChanged;
                }
            }
        }
      
        void OnTherapyModeVisibleChanged(object sender, EventArgs e)
        {
            if (_therapyIMode != null)
            {
                // Writing Index assigns the mode's current visibility back to it, and the same 0/1
                // value is then sent to the target view model.
                Index = _therapyIMode.Visible ? 1 : 0;
                TargetViewModel.UpdateValue(null,Index);
            }
        }

        internal void UnIntialize()
        {
            if (_therapyIMode != null)
            {
                _therapyIMode.VisibleChanged-= OnTherapyModeVisibleChanged;
            }
        }
        #endregion       
    }
}
