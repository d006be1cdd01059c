using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.Functions.CBISync
{
    /// <summary>
    /// The contrast (CBI) image shown side by side with its synchronised image on a visual; Running turns it on and off and
    /// raises StateChanged. A visual lists it under the name "CBISyncDisplayFunction".
    /// </summary>
    public class CBISyncDisplayFunction : FunctionBase, ICBISyncDisplayFunction
    {
        private bool _running;

        public CBISyncDisplayFunction(IVisual visual)
        {
            Name = FunctionIds.CBISyncDisplayFunction;
            Visual = visual;
        }

        public IVisual Visual { get; private set; }

        /// <summary>
        /// The replayed contrast image shown beside the tissue image, and the tissue mode the sync page works on.
        /// </summary>
        public IReplayVisual CBISyncVisual { get; set; }

        public IMode Tissue { get; set; }

        /// <summary>
        /// Set while the touch panel's CBI sync page is the active one.
        /// </summary>
        public bool IsCBISyncActive { get; set; }

        public bool Running
        {
            get { return _running; }
            set
            {
                if (_running == value) return;
                _running = value;
                OnStateChanged();
            }
        }
    }
}
