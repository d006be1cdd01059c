/*
 * Mirrors an ICinePlayer's frames into bindable view models for a progress bar.
 * CineProgressbarViewModel subscribes to the player's CurrentFrameChanged. On each change it
 * copies the player's start, end, customized start and end, and current frames into five
 * FrameViewModel instances. Each FrameViewModel holds an index and a timestamp clamped to zero or
 * above, plus a formatted Time string derived from the timestamp.
 */
using System;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.RenderModule;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Replay
{
    /// <summary>
    /// 帧ViewModel
    /// </summary>
    public class FrameViewModel : ViewModel
    {
        private int _index;
        private double _timestamp;

        public int Index
        {
            get
            {
                return _index;
            }
            private set
            {
                // A negative index is stored as 0, so Index is never below zero.
                if (value < 0)
                {
                    value = 0;
                }

                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged(() => Index);
                }
            }
        }

        public double Timestamp
        {
            get
            {
                return _timestamp;
            }
            private set
            {
                if (value < 0)
                {
                    value = 0;
                }

                // Timestamp changes smaller than 1e-6 are treated as equal, so jitter in the
                // source does not raise PropertyChanged. A real change also raises Time, because
                // Time is derived from Timestamp.
                if (!NumericTools.AlmostEquals(_timestamp, value, 1e-06))
                {
                    _timestamp = value;
                    RaisePropertyChanged(() => Timestamp);
                    RaisePropertyChanged(() => Time);
                }
            }
        }

        public string Time
        {
            get
            {
                // One decimal place in the current culture, so a timestamp of 12.46 shows as "12.5
                // s".
                return string.Format("{0} s", Timestamp.ToString("F1"));
            }
        }

        /// <summary>
        /// 帧
        /// </summary>
        public FrameViewModel(double alternativePercentage = 0)
        {
        }

        internal void Update(IFrame frame)
        {
            using (CreateTransaction())
            {
                // A missing frame resets both values to 0 instead of keeping the previous frame's
                // values.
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
        }

        internal void Update(
            IFrame frame, 
            FrameViewModel endFrame, 
            FrameViewModel beginFrame = null)
        {
            using (CreateTransaction())
            {
                // Only the frame is applied; endFrame and beginFrame do not change the result.
                Update(frame);
            }
        }
    }

    /// <summary>
    /// 播放进度条ViewModel
    /// </summary>
    public class CineProgressbarViewModel : ViewModel
    {
        private ICinePlayer _player;

        public FrameViewModel StartFrame { get; private set; }
        public FrameViewModel EndFrame { get; private set; }
        public FrameViewModel CineplayStartFrame { get; private set; }
        public FrameViewModel CineplayEndFrame { get; private set; }
        public FrameViewModel CurrentFrame { get; private set; }

        public ICinePlayer CinePlayer
        {
            get
            {
                return _player;
            }
            set
            {
                // The previous player's handler is removed before the new one is attached, so
                // assigning the same player again leaves exactly one subscription.
                if (_player != null)
                {
                    _player.CurrentFrameChanged -= OnPlayerCurrentFrameChanged;
                    _player = null;
                }

                if (value != null)
                {
                    _player = value;
                    _player.CurrentFrameChanged += OnPlayerCurrentFrameChanged;
                    // IsEnabled follows whether a player is attached.
                    IsEnabled = true;
                }
                else
                {
                    IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// 播放进度条
        /// </summary>
        public CineProgressbarViewModel()
        {
            StartFrame = new FrameViewModel();
            EndFrame = new FrameViewModel(1.0d);
            CineplayStartFrame = new FrameViewModel();
            CineplayEndFrame = new FrameViewModel(1.0d);
            CurrentFrame = new FrameViewModel();
        }

        private void OnPlayerCurrentFrameChanged(object sender, System.EventArgs e)
        {
            // Runs only when the player's end frame index is above 0. The bar becomes visible
            // then, but nothing in this class hides it again.
            if ((_player != null) && (_player.EndFrame.Index > 0))
            {
                IsVisible = true;

                StartFrame.Update(_player.StartFrame);
                EndFrame.Update(_player.EndFrame);
                CineplayStartFrame.Update(_player.CustomizedStartFrame, EndFrame, StartFrame);
                CineplayEndFrame.Update(_player.CustomizedEndFrame, EndFrame, StartFrame);
                CurrentFrame.Update(_player.CurrentFrame, EndFrame, StartFrame);
            }
        }
    }
}
