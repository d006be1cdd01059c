using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.Functions.CBISync
{
    /// <summary>
    /// The contrast (CBI) image shown side by side with its synchronised image on a visual; Running turns it on and off and
    /// raises StateChanged. A visual lists it under the name "CBISyncDisplayFunction".
    /// </summary>
    public class CBISyncDisplayFunction : FunctionBase
    {
        private bool _running;

        public CBISyncDisplayFunction(IVisual visual)
        {
            Name = "CBISyncDisplayFunction";
            Visual = visual;
        }

        public IVisual Visual { get; private set; }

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
