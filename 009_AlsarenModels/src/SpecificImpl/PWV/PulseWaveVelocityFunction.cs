using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.PWV
{
    /// <summary>
    /// Written from its callers (the touch panel's PWV page and switch): the pulse wave velocity measurement
    /// of a visual. Switched on it waits to start; started it runs until the live image is frozen, and a frozen
    /// measurement resumes when the image runs again. Each change raises StateChanged. A visual lists it under
    /// the name N.PWV.
    /// </summary>
    public class PulseWaveVelocityFunction : FunctionBase, IPwvFunction
    {
        private PWVState _runningState = PWVState.Idle;

        public PulseWaveVelocityFunction(IVisual visual)
        {
            Name = N.PWV;
            Visual = visual;
            IsEnabled = true;
            var liveVisual = visual as ILiveVisual;
            if (liveVisual != null)
            {
                liveVisual.FreezedChanged += (sender, e) => OnFreezedChanged(liveVisual.Freezed);
            }
        }

        public IVisual Visual { get; private set; }

        public bool IsEnabled { get; set; }

        public PWVState RunningState
        {
            get { return _runningState; }
            private set
            {
                if (_runningState == value) return;
                _runningState = value;
                OnStateChanged();
            }
        }

        public void SwitchPWV(bool on)
        {
            RunningState = on ? PWVState.Start : PWVState.Idle;
        }

        public void Start()
        {
            if (RunningState == PWVState.Start)
            {
                RunningState = PWVState.Freeze;
            }
        }

        private void OnFreezedChanged(bool freezed)
        {
            if (freezed && RunningState == PWVState.Freeze)
            {
                RunningState = PWVState.Resume;
            }
            else if (!freezed && RunningState == PWVState.Resume)
            {
                RunningState = PWVState.Freeze;
            }
        }
    }

    /// <summary>
    /// The PWV measurement's state: Idle (off), Start (waiting to start), Freeze (measuring: the next step
    /// freezes), Resume (frozen: the next step runs the image again).
    /// </summary>
    public enum PWVState
    {
        Idle,
        Start,
        Freeze,
        Resume,
    }
}
