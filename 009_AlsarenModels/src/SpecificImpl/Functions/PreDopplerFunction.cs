using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.Functions
{
    /// <summary>
    /// Written from its callers (the touch panel's pre-Doppler page): IPreDopplerFunction had no implementation. The
    /// Doppler pre-state of a visual under the name "PreDopplerFunction": the keys that enter it set RunState (and
    /// RunMode, ControlPanel); it is in the pre-state while RunState is one of the InPre states, and its Doppler is the
    /// visual's CW mode in InPreCW, else its PW mode. Each change raises StateChanged.
    /// </summary>
    public class PreDopplerFunction : FunctionBase, IPreDopplerFunction
    {
        private readonly IVisual _visual;
        private DopplerRunState _runState;
        private PreDopplerRunMode _runMode;
        private ControlPanel _controlPanel;

        public PreDopplerFunction(IVisual visual)
        {
            _visual = visual;
            Name = FunctionIds.PreDopplerFunction;
        }

        public IMode Doppler
        {
            get
            {
                var name = RunState == DopplerRunState.InPreCW ? N.CWD : N.PWD;
                return _visual.AvailableModes.FirstOrDefault(x => x.Name == name);
            }
        }

        public bool InPre
        {
            get
            {
                return RunState != DopplerRunState.None && RunState != DopplerRunState.Run &&
                       RunState != DopplerRunState.MultiPWRun && RunState != DopplerRunState.MultiTDRun;
            }
        }

        public DopplerRunState RunState
        {
            get { return _runState; }
            set
            {
                if (_runState == value) return;
                _runState = value;
                OnStateChanged();
            }
        }

        public PreDopplerRunMode RunMode
        {
            get { return _runMode; }
            set
            {
                if (_runMode == value) return;
                _runMode = value;
                OnStateChanged();
            }
        }

        public ControlPanel ControlPanel
        {
            get { return _controlPanel; }
            set
            {
                if (_controlPanel == value) return;
                _controlPanel = value;
                OnStateChanged();
            }
        }
    }
}
