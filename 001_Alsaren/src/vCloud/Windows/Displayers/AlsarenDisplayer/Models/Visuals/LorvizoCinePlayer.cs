using System;
using System.Linq;
using System.Windows.Threading;
using Alsaren.Models.Base.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals
{
#if DUPLICATE_OUT_OF_BUILD // built from Displayers/AlsarenDisplayer/Models/Visuals/LorvizoCinePlayerState.cs
    public enum LorvizoCinePlayerState
    {
        AutoPlay = 1,
        ManualPlay = 2,
        AutoPause = 3,
        ManualPause = 0
    }
#endif

    /// <summary>
    /// Provide a play function that read cine loop from dicom data,
    /// used for cine slide-bar.
    /// </summary>
    public class LorvizoCinePlayer : ICinePlayer
    {
        private readonly DispatcherTimer _timer;
        private readonly ILorvizoReplayVisual _visual;
        private int _speed;
        private IFrame _customizedStartFrame;
        private IFrame _customizedEndFrame;
        private LorvizoCinePlayerState _state = LorvizoCinePlayerState.AutoPause;

        public event EventHandler CurrentFrameChanged;

        public double FrameRate { get; set; }

        public IFrame StartFrame { get; private set; }

        public IFrame EndFrame { get; private set; }

        public IFrame CustomizedStartFrame
        {
            get { return _customizedStartFrame; }
            set
            {
                _customizedStartFrame = value;
                // Any frame assigned here is retagged as the customized start, so the visual reads
                // and sets it under that type.
                if (_customizedStartFrame.FrameType !=
                    FrameType.CustomizedStartFrame)
                    ((ILorvizoFrame)_customizedStartFrame).SetFrameType(FrameType
                        .CustomizedStartFrame);
                OnCurrentFrameChanged();
            }
        }

        public IFrame CustomizedEndFrame
        {
            get { return _customizedEndFrame; }
            set
            {
                _customizedEndFrame = value;
                // Same retagging as the start frame, for the customized end.
                if (_customizedEndFrame.FrameType !=
                    FrameType.CustomizedEndFrame)
                    ((ILorvizoFrame)_customizedEndFrame).SetFrameType(FrameType
                        .CustomizedEndFrame);
                OnCurrentFrameChanged();
            }
        }

        public IFrame CurrentFrame { get; private set; }

        public IFrame MaxFrame { get; private set; }

        public double SpeedValue { get; private set; }

        public LorvizoCinePlayerState State
        {
            get => _state;
            private set
            {
                // Transitions are checked in sequence against the updated _state, so each branch
                // sees the result of any earlier one in the same call.
                if (_state != value)
                {
                    // ManualPause holds against Auto requests: only an explicit ManualPlay leaves
                    // it, so automatic play or pause never overrides a user's pause.
                    if (_state == LorvizoCinePlayerState.ManualPause && value == LorvizoCinePlayerState.AutoPause)
                        _state = LorvizoCinePlayerState.ManualPause;
                    if (_state == LorvizoCinePlayerState.ManualPause && value == LorvizoCinePlayerState.AutoPlay)
                        _state = LorvizoCinePlayerState.ManualPause;
                    if (_state == LorvizoCinePlayerState.ManualPause && value == LorvizoCinePlayerState.ManualPlay)
                    {
                        _state = LorvizoCinePlayerState.ManualPlay;
                        InternalPlay();
                    }

                    if (_state == LorvizoCinePlayerState.ManualPlay && value == LorvizoCinePlayerState.AutoPause)
                    {
                        _state = LorvizoCinePlayerState.AutoPause;
                        InternalPause();
                    }
                    // While manually playing, an AutoPlay request changes nothing, but AutoPause
                    // still stops the timer.
                    if (_state == LorvizoCinePlayerState.ManualPlay && value == LorvizoCinePlayerState.AutoPlay)
                        _state = LorvizoCinePlayerState.ManualPlay;
                    if (_state == LorvizoCinePlayerState.ManualPlay && value == LorvizoCinePlayerState.ManualPause)
                    {
                        _state = LorvizoCinePlayerState.ManualPause;
                        InternalPause();
                    }

                    if (_state == LorvizoCinePlayerState.AutoPause && value == LorvizoCinePlayerState.ManualPause)
                        _state = LorvizoCinePlayerState.ManualPause;
                    if (_state == LorvizoCinePlayerState.AutoPause && value == LorvizoCinePlayerState.ManualPlay)
                    {
                        _state = LorvizoCinePlayerState.ManualPlay;
                        InternalPlay();
                    }
                    if (_state == LorvizoCinePlayerState.AutoPause && value == LorvizoCinePlayerState.AutoPlay)
                    {
                        _state = LorvizoCinePlayerState.AutoPlay;
                        InternalPlay();
                    }

                    if (_state == LorvizoCinePlayerState.AutoPlay && value == LorvizoCinePlayerState.ManualPause)
                    {
                        _state = LorvizoCinePlayerState.ManualPause;
                        InternalPause();
                    }
                    // A manual play request during auto play only takes ownership of the state;
                    // the timer is already running.
                    if (_state == LorvizoCinePlayerState.AutoPlay && value == LorvizoCinePlayerState.ManualPlay)
                        _state = LorvizoCinePlayerState.ManualPlay;
                    if (_state == LorvizoCinePlayerState.AutoPlay && value == LorvizoCinePlayerState.AutoPause)
                    {
                        _state = LorvizoCinePlayerState.AutoPause;
                        InternalPause();
                    }
                }
            }
        }

        public int Speed
        {
            get => _speed;
            set
            {
                // Speed is clamped to 1..10 and maps to a multiplier of 0.1..1.0; e.g. FrameRate
                // 25 and Speed 5 give 1/25/0.5 = 80 ms per tick.
                int tmp = value;
                if (value < 1) tmp = 1;
                if (value > 10) tmp = 10;
                _speed = tmp;
                SpeedValue = _speed / 10f;
                // FrameRate must be set before Speed; a zero or negative rate falls back to a 10
                // ms tick.
                _timer.Interval = FrameRate > 0
                    ? TimeSpan.FromSeconds(1 / FrameRate / SpeedValue)
                    : TimeSpan.FromMilliseconds(10);
            }
        }

        public int FrameInterval { get; set; }

        public LorvizoCinePlayer(ILorvizoReplayVisual lorvizoReplayVisual)
        {
            _visual = lorvizoReplayVisual;

            FrameRate = 1;
            StartFrame = new LorvizoFrame(_visual, FrameType.StartFrame);
            EndFrame = new LorvizoFrame(_visual, FrameType.EndFrame);
            CurrentFrame = new LorvizoFrame(_visual, FrameType.CurrentFrame);
            // Assigned through the property so the frame type is enforced and listeners are
            // notified even during construction.
            CustomizedStartFrame = new LorvizoFrame(_visual, FrameType.CustomizedStartFrame);
            CustomizedEndFrame = new LorvizoFrame(_visual, FrameType.CustomizedEndFrame);
            // MaxFrame shares the EndFrame instance, so it follows every EndFrame update.
            MaxFrame = EndFrame;

            // Background priority keeps ticks behind input and rendering on the UI dispatcher.
            _timer = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromMilliseconds(10)
            };
            _timer.Tick += OnTimeout;
        }

        protected virtual void OnCurrentFrameChanged() => CurrentFrameChanged?.Invoke(this, EventArgs.Empty);

        private void OnTimeout(object sender, EventArgs e)
        {
            // Past the customized end, the step becomes the distance back to the customized start,
            // so the next Jump wraps the loop to that start instead of running on to EndFrame.
            if (CurrentFrame.Index + 1 > CustomizedEndFrame.Index)
            {
                FrameInterval = CustomizedStartFrame.Index - CurrentFrame.Index;
            }
            Jump();
            // Restores the single-frame step after a wrap; without this every later tick would
            // repeat the backward jump.
            FrameInterval = 1;
        }

        public void ResetState()
        {
            // Sets the field directly, bypassing the transition rules, so even a ManualPause is
            // cleared back to AutoPause.
            _state = LorvizoCinePlayerState.AutoPause;
            InternalPause();
        }

        private void InternalPlay()
        {
            // for regular cine loop more than 1 frame, the StartFrame.Index MUST LESS THAN EndFrame.Index
            if (EndFrame.Index > StartFrame.Index)
            {
                FrameInterval = 1;
                _timer.Start();
                _visual.ChangeState(VisualStates.FreezedCine);
            }
            else
            {
                _visual.ChangeState(VisualStates.FreezedSingle);
            }
        }

        public void AutoPlay() => State = LorvizoCinePlayerState.AutoPlay;

        public void Play() => State = LorvizoCinePlayerState.ManualPlay;

        private void InternalPause()
        {
            _timer.Stop();
            _visual.ChangeState(VisualStates.FreezedSingle);
        }

        public void AutoPause() => State = LorvizoCinePlayerState.AutoPause;

        public void Pause() => State = LorvizoCinePlayerState.ManualPause;

        public void Jump()
        {
            var index = CurrentFrame.Index + FrameInterval;
            // The result is clamped to the full loop range, so a large FrameInterval in either
            // direction stops at StartFrame or EndFrame.
            if (index < StartFrame.Index) index = StartFrame.Index;
            if (index > EndFrame.Index) index = EndFrame.Index;
            ((ILorvizoFrame) CurrentFrame).SetFrameIndex(index);
            OnCurrentFrameChanged();
        }

        /// <summary>
        /// Refreshes every frame from the visual, then restores a step of 1 and full speed.
        /// </summary>
        public void Reset()
        {
            StartFrame.Update();
            EndFrame.Update();
            CurrentFrame.Update();
            CustomizedStartFrame.Update();
            CustomizedEndFrame.Update();

            FrameInterval = 1;
            Speed = 10;
            // Speed = 10 already yields 1.0 here; the tick becomes one frame period, e.g.
            // FrameRate 25 gives 40 ms, or 1000 ms when the rate is not positive.
            SpeedValue = 1.0;
            var intervalMs = (1 / FrameRate) * 1000;
            _timer.Interval = FrameRate > 0
                ? TimeSpan.FromMilliseconds(intervalMs)
                : TimeSpan.FromMilliseconds(1000);
            OnCurrentFrameChanged();
        }

        public void UpdateCurrentFrame()
        {
            CurrentFrame.Update();
            OnCurrentFrameChanged();
        }
    }
}
