/*
 * Keeps a cine progress bar in step with the cine player of the probe manager's active scan
 * visual. When the active visual changes, or the CinePlayer property is set, the handler moves
 * from the old player to the new one and the bar refreshes at once. On every frame change,
 * OnPlayerCurrentFrameChanged picks between replay mode (frozen visual) and live mode and pushes
 * frames into the FrameViewModel instances. Each FrameViewModel keeps a frame's index and
 * timestamp and, given a begin and end frame, works out its position as fractions from 0 to 1.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.ClipboardModule.View.CineReplay
{
    public  class CineProgressbarViewModel : ViewModel
    {
        private readonly IProbeManager _probeManager;

        /// <summary>
        /// Shared by the CinePlayer setter and OnActiveVisualChanged; both detach the handler from
        /// the previous player before swapping, so a replaced player stops driving this bar.
        /// </summary>
        private ICinePlayer _player;

        /// <summary>
        /// Mirrors the active visual's IsFreezed flag and is reset to false whenever there is no
        /// active visual or player.
        /// </summary>
        private bool _inReplayMode;

        public bool InReplayMode 
        { 
            get
            {
                return _inReplayMode;
            }
            private set
            {
                if (_inReplayMode != value)
                {
                    _inReplayMode = value;
                    RaisePropertyChanged(() => InReplayMode);
                } 
            }
        }

        #region [cineplay control propertys]
        /// <summary>
        /// StartFrame and EndFrame bound the range that the other three frames are measured
        /// against.
        /// </summary>
        public FrameViewModel StartFrame { get; private set; }
        public FrameViewModel EndFrame { get; private set; }
        /// <summary>
        /// Customized start and end of the replay loop, placed as fractions of the
        /// StartFrame–EndFrame range.
        /// </summary>
        public FrameViewModel CineplayStartFrame { get; private set; }
        public FrameViewModel CineplayEndFrame { get; private set; }
        public FrameViewModel CurrentFrame { get; private set; }
        #endregion

        /// <summary>
        /// The player the bar follows; the cloud client's display panel sets its active image's player here.
        /// </summary>
        public ICinePlayer CinePlayer
        {
            get
            {
                return _player;
            }
            set
            {
                if (_player != null)
                {
                    _player.CurrentFrameChanged -= OnPlayerCurrentFrameChanged;
                }
                _player = value;
                // Refreshes before subscribing, so the bar shows the new player's state, or hides
                // when the value is null, without waiting for a frame event.
                OnPlayerCurrentFrameChanged(_player, EventArgs.Empty);
                if (_player != null)
                {
                    _player.CurrentFrameChanged += OnPlayerCurrentFrameChanged;
                }
                IsEnabled = _player != null;
            }
        }

        public CineProgressbarViewModel()
        {
            StartFrame = new FrameViewModel(0d);
            EndFrame = new FrameViewModel(1d);
            CineplayStartFrame = new FrameViewModel(0d);
            CineplayEndFrame = new FrameViewModel(1d);
            CurrentFrame = new FrameViewModel(0d);

            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            // Subscribes first and then runs the handler once with null arguments, so the bar
            // matches whatever visual is already active when it is built.
            _probeManager.ScanImage.ActiveVisualChanged += OnActiveVisualChanged;
            OnActiveVisualChanged(null, null);
        }

        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            if (_player != null)
            {
                _player.CurrentFrameChanged -= OnPlayerCurrentFrameChanged;
            }

            // With no active visual the previous _player is kept; the frame handler still hides
            // the bar because it also checks the active visual.
            if (_probeManager.ScanImage.ActiveVisual != null)
            {
                _player = _probeManager.ScanImage.ActiveVisual.CinePlayer;
            }

            OnPlayerCurrentFrameChanged(_player, EventArgs.Empty);

            if (_player != null)
            {
                _player.CurrentFrameChanged += OnPlayerCurrentFrameChanged;
            }

            IsEnabled = _player != null;
        }

        private void OnPlayerCurrentFrameChanged(object sender, EventArgs e)
        {
            var activeVisual = _probeManager.ScanImage.ActiveVisual;
            if (activeVisual != null && _player != null)
            {
                IsVisible = true;
                InReplayMode = activeVisual.IsFreezed;
                // In replay the range comes from the player's own start and end frames. Those two
                // are updated first because the next three updates read their Index and Timestamp.
                if (InReplayMode)
                {
                    StartFrame.Update(_player.StartFrame);
                    EndFrame.Update(_player.EndFrame);
                    CineplayStartFrame.Update(this._player.CustomizedStartFrame, EndFrame, StartFrame);
                    CineplayEndFrame.Update(this._player.CustomizedEndFrame, EndFrame, StartFrame);
                    CurrentFrame.Update(this._player.CurrentFrame, EndFrame, StartFrame);
                }
                else
                {
                    // In live mode the range runs from 0 to MaxFrame. With MaxFrame index 200 and
                    // current index 50, FramePercentage is 50 / 200 = 0.25.
                    EndFrame.Update(_player.MaxFrame);
                    CurrentFrame.Update(_player.CurrentFrame, EndFrame);
                }
            }
            else
            {
                IsVisible = false;
                InReplayMode = false;
            }
        }
    }

    public class FrameViewModel : ViewModel
    {
        /// <summary>
        /// Tolerance for percentage changes, so very small moves do not raise notifications.
        /// </summary>
        private static readonly double Precision = 0.005;
        /// <summary>
        /// Minimum total time span, in timestamp units, before TimestampPercentage is computed
        /// instead of falling back.
        /// </summary>
        private static readonly double TimeSpanPrecision = 0.2;
        #region [propertys]
        private int _index;

        private double _timestamp;

        private double _framePercentage;

        private double _timestampPercentage;

        /// <summary>
        /// Used as both percentages when the range is empty. Start frames pass 0 and end frames
        /// pass 1, so they sit at the matching ends of an empty bar.
        /// </summary>
        private readonly double _alternativePercentage;

        public int Index
        {
            get
            {
                return this._index;
            }
            private set
            {
                // Negative indexes are stored as 0; the same clamp applies to Timestamp.
                if (value < 0)
                {
                    value = 0;
                }

                if (this._index != value)
                {
                    this._index = value;
                    RaisePropertyChanged(() => Index);
                }
            }
        }

        public double Timestamp
        {
            get
            {
                return this._timestamp;
            }
            private set
            {
                if (value < 0)
                {
                    value = 0;
                }

                // Timestamp changes under 0.000001 are treated as no change.
                if (!NumericTools.AlmostEquals(_timestamp, value, 0.000001))
                {
                    this._timestamp = value;
                    RaisePropertyChanged(() => Timestamp);
                }
            }
        }

        public double FramePercentage
        {
            get
            {
                return this._framePercentage;
            }
            private set
            {
                // Values are clamped to 0..1, so a frame outside the range pins to one end of the
                // bar.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 1)
                {
                    value = 1;
                }

                if (!NumericTools.AlmostEquals(this._framePercentage, value, Precision))
                {
                    this._framePercentage = value;
                    this.RaisePropertyChanged(() => FramePercentage);
                }
            }
        }

        public double TimestampPercentage
        {
            get
            {
                return this._timestampPercentage;
            }
            private set
            {
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 1)
                {
                    value = 1;
                }

                if (!NumericTools.AlmostEquals(this._timestampPercentage, value, Precision))
                {
                    this._timestampPercentage = value;
                    this.RaisePropertyChanged(() => TimestampPercentage);
                }
            }
        }
        #endregion

        private readonly object _updateLocker = new object();

        public FrameViewModel(double alternativePercentage = 0d)
        {
            _alternativePercentage = alternativePercentage;
        }

        /// <summary>
        /// Sets only Index and Timestamp and leaves both percentages as they were. A null frame
        /// resets both to 0.
        /// </summary>
        internal void Update(IFrame frame)
        {
            // The lock serializes updates on one instance, so the fields and percentages are
            // written together.
            lock (_updateLocker)
            {
                using (CreateTransaction())
                {
                    InternalUpdate(frame);
                }
            }
        }

        private void InternalUpdate(IFrame frame)
        {
            if (frame == null)
            {
                Index = 0;
                Timestamp = 0;
            }
            else
            {
                Index = frame.Index;
                Timestamp = frame.Timestamp;
            }
        }

        internal void Update(IFrame frame, FrameViewModel endFrame, FrameViewModel beginFrame = null)
        {
            lock (_updateLocker)
            {
                using (CreateTransaction())
                {
                    InternalUpdate(frame);

                    // The check runs after InternalUpdate, so Index and Timestamp are already
                    // updated when this throws.
                    if (endFrame == null)
                    {
                        throw new ArgumentNullException("endFrame", "EndFrame is null!");
                    }

                    // With no beginFrame the range starts at index 0 and timestamp 0.
                    double beginFrameIndex = 0;
                    double beginFrameTimestamp = 0;
                    if (beginFrame != null)
                    {
                        beginFrameIndex = beginFrame.Index;
                        beginFrameTimestamp = beginFrame.Timestamp;
                    }

                    // Example: begin at index 10 and time 2.0, end at index 110 and time 12.0,
                    // current at index 60 and time 7.0. That gives 100 frames and 10.0 time, and
                    // both percentages are 0.5.
                    var totalTimeSpan = Math.Abs(endFrame.Timestamp - beginFrameTimestamp);
                    var totalFrameCount = Math.Abs(endFrame.Index - beginFrameIndex);

                    FramePercentage = totalFrameCount > 0 ? (Index - beginFrameIndex) / totalFrameCount : _alternativePercentage;
                    // Spans of 0.2 or less fall back to _alternativePercentage, which avoids
                    // dividing by a near-zero span.
                    TimestampPercentage = totalTimeSpan > TimeSpanPrecision ? (Timestamp - beginFrameTimestamp) / totalTimeSpan : _alternativePercentage;
                }
            }
        }
    }
}
