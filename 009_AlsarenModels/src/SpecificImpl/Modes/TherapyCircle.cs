using System;

namespace Alsaren.Models.SpecificImpl.Modes
{
    /// <summary>
    /// Written from its callers (the touch panel's therapy page): the progress of the therapy's firing circle, the
    /// duration (firing) and interval (pause) parts, as the acquisition reports them; each change raises its event.
    /// </summary>
    public class TherapyCircle
    {
        private int _durationTimeProgress;
        private int _intervalTimeProgress;

        public event EventHandler DurationTimeProgressChanged;

        public event EventHandler IntervalTimeProgressChanged;

        public int DurationTimeProgress
        {
            get { return _durationTimeProgress; }
            set
            {
                if (_durationTimeProgress == value) return;
                _durationTimeProgress = value;
                var handler = DurationTimeProgressChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public int IntervalTimeProgress
        {
            get { return _intervalTimeProgress; }
            set
            {
                if (_intervalTimeProgress == value) return;
                _intervalTimeProgress = value;
                var handler = IntervalTimeProgressChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }
    }
}
