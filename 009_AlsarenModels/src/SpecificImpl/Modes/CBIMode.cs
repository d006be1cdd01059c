using System;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.Modes
{
    /// <summary>
    /// Written from its callers (the touch panel's CBI page): the contrast mode of a visual, a tissue mode. The page
    /// starts and stops the contrast run (CBIStarted) and switches the auto save; while the auto save is on and the run
    /// is started, each acquired auto-save step (StoreAutoSaveStep, the acquisition's call) raises CBIStore.
    /// </summary>
    public class CBIMode : TissueMode
    {
        private bool _autoSave;

        public CBIMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }

        public event EventHandler AutoSaveChanged;

        public event EventHandler CBIStore;

        public bool CBIStarted { get; set; }

        public bool AutoSave
        {
            get { return _autoSave; }
            set
            {
                if (_autoSave == value) return;
                _autoSave = value;
                var handler = AutoSaveChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public void StoreAutoSaveStep()
        {
            var handler = CBIStore;
            if (AutoSave && CBIStarted && handler != null) handler(this, EventArgs.Empty);
        }
    }
}
