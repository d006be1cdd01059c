/*
 * Holds one lazily created, process-wide instance that owns the CBI sync display toggle, so every
 * caller binds to the same BoolViewModel. Creation happens on first access to Instance, under a
 * lock, and the toggle is fully built in the private constructor.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI
{
    public class CBIConsensusContainer
    {
        /// <summary>
        /// Guards the first creation so concurrent first callers cannot build two instances.
        /// </summary>
        private static object _safeLock = new object();
        private static CBIConsensusContainer _instance;
        private BoolViewModel _cbiSyncDisplay;

        public static CBIConsensusContainer Instance
        {
           get
           {
               lock (_safeLock)
               {
                   return _instance ?? (_instance = new CBIConsensusContainer());
               }
           }
        }

        public BoolViewModel CBISyncDisplay { get { return _cbiSyncDisplay; } }

        private CBIConsensusContainer()
        {
            // The toggle's behaviour comes entirely from its CBISyncDisplayAdapter; this class
            // only configures how it is shown.
            _cbiSyncDisplay = new BoolViewModel("CBISyncDisplay")
            {
                Description = "SyncDisplay",
                Icon = Alsaren.Infrastructure.Enums.IconEnum.SyncTimeline, 
                IsCustomized = true,
                Adapter = new CBISyncDisplayAdapter()
            };

        }
    }
}
