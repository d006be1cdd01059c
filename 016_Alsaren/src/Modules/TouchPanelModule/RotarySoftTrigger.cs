/*
 * Turns a held up/down key into a stream of change events that speed up the longer the key is
 * held. Handle raises one event on the first key-down and starts a DispatcherTimer. Each tick,
 * OnTriggered raises another event and counts ticks; after the configured count it moves to the
 * next acceleration level, which selects a step from ChangeSpeeds and an interval from
 * TriggerIntervals. Key-up raises a final event with KeyDown false, resets the per-key
 * RotaryItemToken and stops the timer. The three tables are static, loaded from settings by the
 * first construction and shared by every instance.
 */
namespace Alsaren.Modules.TouchPanelModule
{
    using System;
    using System.Windows.Threading;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Services.InputServices.CustomEventArgs;

    public class RotarySoftTrigger
    {
        private static bool _initialized;

        public static int[] ChangeSpeeds { get; private set; }
        public static int[] CounterToNextAcc { get; private set; }
        public static int[] TriggerIntervals { get; private set; }

        public event EventHandler<HardkeyboardEventArgs> KeyboardUpdownKeyPressed;
        
        private RotaryItemToken _token = new RotaryItemToken();
        private DispatcherTimer _triggerTimer;

        public RotarySoftTrigger(Alsaren.Infrastructure.Enums.ManagedParamIds id)
        {
            if (!_initialized)
            {
                Initialize();
                _initialized = true;
            }

            // Only the six up/down ids are accepted; any other id throws.
            if (id < ManagedParamIds.Updown1 || id > ManagedParamIds.Updown6)
            {
                throw new InvalidOperationException();
            }
            _token.CurrentUpdownId = id;
            _triggerTimer = new DispatcherTimer();
            _triggerTimer.Tick += OnTriggered;
            _triggerTimer.Interval = TimeSpan.FromMilliseconds(TriggerIntervals[0]);
        }

        public static void Initialize()
        {
            // These defaults stay in place when the matching setting fails to parse.
            ChangeSpeeds = new int[] { 1, 2 };
            CounterToNextAcc = new int[] { 10 };
            TriggerIntervals = new int[] { 333 };

            // Settings are space-separated integers, for example "1 2 4" for three levels.
            var counterToNextAccValue = ResourceManager.AppSettings("TrackBallAndKeyboard", "CounterToNextAcc", "10");
            var counterToNextAccs = ToInts(counterToNextAccValue);
            if (counterToNextAccs != null)
            {
                CounterToNextAcc = counterToNextAccs;
            }

            var changeSpeedValue = ResourceManager.AppSettings("TrackBallAndKeyboard", "RotateKeyChangeSpeeds", "1 2");
            var changeSpeeds = ToInts(changeSpeedValue);
            if (changeSpeeds != null)
            {
                ChangeSpeeds = changeSpeeds;
            }

            var triggerIntervalValue = ResourceManager.AppSettings("TrackBallAndKeyboard", "RotateKeyTriggerIntervals", "333");
            var intervals = ToInts(triggerIntervalValue);
            // TriggerIntervals is replaced only when the setting yields at least one value,
            // because entry 0 is always read.
            if ((intervals != null) && (intervals.Length > 0))
            {
                TriggerIntervals = intervals;
            }
        }

        /// <summary>
        /// Splits on spaces, dropping empty entries, and converts each part. Any failure, such as
        /// "1 x", is logged and returns null so the caller keeps its default, while an all-space
        /// string yields an empty array.
        /// </summary>
        internal static int[] ToInts(string token)
        {
            try
            {
                string[] aryChangeSpeeds = token.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int[] values = new int[aryChangeSpeeds.Length];
                for (int i = 0; i < aryChangeSpeeds.Length; i++)
                {
                    values[i] = Convert.ToInt32(aryChangeSpeeds[i]);
                }
                return values;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("RotarySoftTrigger invalid token {0} . ex:{1}", token, e);
                return null;
            }
        }

        private void OnTriggered(object sender, EventArgs e)
        {
            _token.ExecutionCounter++;
            // With the defaults {10}, {1 2} and {333}, ticks 1 to 9 step by 1; on tick 10 the
            // level becomes 1, the counter restarts and the step becomes 2. Math.Min clamps every
            // lookup, so levels past the end of a table reuse its last entry.
            if (_token.ExecutionCounter >= CounterToNextAcc[Math.Min(_token.CurrentAccIndex, CounterToNextAcc.Length - 1)])
            {
                _token.CurrentAccIndex++;
                _token.ExecutionCounter = 0;

                int interval = Math.Min(_token.CurrentAccIndex, TriggerIntervals.Length - 1);
                _triggerTimer.Interval = TimeSpan.FromMilliseconds(TriggerIntervals[interval]);
            }
            int changeSpeedIndex = Math.Min(_token.CurrentAccIndex, ChangeSpeeds.Length - 1);
            int change = ChangeSpeeds[changeSpeedIndex];

            // CurrentValue is -1, 0 or 1, so the step takes the sign of the held direction.
            if (_token.CurrentValue < 0)
                change = -change;

            var eh = this.KeyboardUpdownKeyPressed;
            if (eh != null)
            {
                // The larger magnitude wins: with step 2 while holding -1, change is -2 and delta
                // is -2.
                int delta = Math.Abs(change) > Math.Abs(_token.CurrentValue) ? change : _token.CurrentValue;
                Logger.WriteLineInfo("SpinButton Triggered. delta:{0}", delta);
                eh(this, new HardkeyboardEventArgs(_token.CurrentUpdownId, delta, true));
                // Restarting the timer makes the next tick come a full interval after this one,
                // using any interval just changed above.
                _triggerTimer.Stop();
                _triggerTimer.Start();
            }
        }

        public void Handle(int value, bool keyDown)
        {
            if ((value != 0) && (value != 1) && (value != -1))
            {
                throw new ArgumentException("value can only be one value of [-1 0 1] for the updown rotary control in order to support ACC");
            }
            // The key-up event is raised before the token is reset and the timer stopped, so
            // subscribers still see this key id.
            if (!keyDown)
            {
                var eh = this.KeyboardUpdownKeyPressed;
                if (eh != null)
                {
                    eh(this, new HardkeyboardEventArgs(_token.CurrentUpdownId, value, false));
                }

                _token.Reset();
                if (_triggerTimer.IsEnabled)
                {
                    Logger.WriteLineInfo("Keyup, reset.");
                    _triggerTimer.Stop();
                }
            }
            else
            {
                _token.CurrentValue = value;

                // While the timer runs, a repeated key-down only updates the direction, and that
                // takes effect on the next tick without an extra event.
                if (!_triggerTimer.IsEnabled)
                {
                    var eh = this.KeyboardUpdownKeyPressed;
                    if (eh != null)
                    {
                        eh(this, new HardkeyboardEventArgs(_token.CurrentUpdownId, value, true));
                    }
                    // Returns to the first interval, since an earlier hold may have left an
                    // accelerated one.
                    _triggerTimer.Interval = TimeSpan.FromMilliseconds(TriggerIntervals[0]);
                    _triggerTimer.Start();
                }
            }
        }

        public bool IsEnabled
        {
            get { return _triggerTimer.IsEnabled; }
        }

        public void Stop()
        {
            if (_triggerTimer.IsEnabled)
            {
                Logger.WriteLineInfo("Soft rotary adapter {0} stopped", _token.CurrentUpdownId);
                this._triggerTimer.Stop();
                
            }
            _token.Reset();
        }

        public bool IsFirstTrigger
        {
            get { return !_triggerTimer.IsEnabled; }
        }
    }

    /// <summary>
    /// Per-key progress: the acceleration level, the held direction and the ticks counted toward
    /// the next level.
    /// </summary>
    internal class RotaryItemToken
    {
        public ManagedParamIds CurrentUpdownId { get; set; }
        public int CurrentAccIndex { get; set; }
        public int CurrentValue { get; set; }
        public int ExecutionCounter { get; set; }

        public void Reset()
        {
            this.CurrentAccIndex = 0;
            this.CurrentValue = 0;
            this.ExecutionCounter = 0;
        }
    }
}
