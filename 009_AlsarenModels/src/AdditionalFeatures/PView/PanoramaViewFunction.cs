using System;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.AdditionalFeatures.PView
{
    /// <summary>
    /// Written from its callers (the touch panel's pView switch and page): the panoramic view (pView) of a
    /// visual, on while Running, offered while Enabled; the finished panorama is reviewed as the panorama or
    /// as its original frames (ReviewMode, ReviewModeChanged). A visual lists it under the name
    /// "PanoramaViewFunction"; each change of Running or Enabled raises StateChanged.
    /// </summary>
    public class PanoramaViewFunction : FunctionBase
    {
        private bool _running;
        private bool _enabled;
        private ReviewMode _reviewMode = ReviewMode.PView;

        public PanoramaViewFunction(IVisual visual)
        {
            Name = FunctionIds.PanoramaViewFunction;
            Visual = visual;
        }

        public event EventHandler ReviewModeChanged;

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

        public ReviewMode ReviewMode
        {
            get { return _reviewMode; }
        }

        public void UpdateReviewMode(ReviewMode reviewMode)
        {
            if (_reviewMode == reviewMode) return;
            _reviewMode = reviewMode;
            var handler = ReviewModeChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The panorama of the live image: each step (start, stop, reacquire) moves the sweep to its next phase,
    /// Before → Running → AfterRunning → Before, raising RunningPhaseChanged.
    /// </summary>
    public class LivePanoramaViewFunction : PanoramaViewFunction
    {
        private RunningStatus _runningPhase = RunningStatus.Before;

        public LivePanoramaViewFunction(IVisual visual)
            : base(visual)
        {
        }

        public event EventHandler RunningPhaseChanged;

        public RunningStatus RunningPhase
        {
            get { return _runningPhase; }
        }

        public void GotoNextStep()
        {
            switch (_runningPhase)
            {
                case RunningStatus.Before:
                    _runningPhase = RunningStatus.Running;
                    break;
                case RunningStatus.Running:
                    _runningPhase = RunningStatus.AfterRunning;
                    break;
                default:
                    _runningPhase = RunningStatus.Before;
                    break;
            }
            var handler = RunningPhaseChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
