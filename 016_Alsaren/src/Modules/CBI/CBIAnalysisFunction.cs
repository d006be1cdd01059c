// Written for the build: declared nowhere in the sources. The contrast (CBI) time-intensity analysis of a visual,
// listed among its functions under the name "CBIAnalysisFunction": whether it is offered (Enabled) and whether it runs;
// a change of either raises StateChanged. The analysis itself (its regions' curves) belongs to the acquisition
// engine, which is not here.
using Alsaren.Models.Base;

namespace Alsaren.Modules.CBI
{
    public class CBIAnalysisFunction : FunctionBase
    {
        private bool _running;
        private bool _enabled;

        public CBIAnalysisFunction()
        {
            Name = "CBIAnalysisFunction";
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
