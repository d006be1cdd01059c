// Written for the build: declared nowhere in the sources. The contrast (CBI) perfusion parametric imaging of a
// visual, listed among its functions under the name "PerfusionParametricImagingFunction": whether it is offered
// (Enabled) and whether it runs; a change of either raises StateChanged. The parametric images themselves belong
// to the acquisition engine, which is not here.
using Alsaren.Models.Base;

namespace Alsaren.Models.SpecificImpl.Modes.CBI
{
    public class PerfusionParametricImagingFunction : FunctionBase
    {
        private bool _running;
        private bool _enabled;

        public PerfusionParametricImagingFunction()
        {
            Name = "PerfusionParametricImagingFunction";
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                OnStateChanged();
            }
        }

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
