/*
 * Each read of Last returns the milliseconds since the previous read and moves the mark; the first
 * read measures from zero.
 */
namespace Alsaren.Infrastructure.Times {
    public class PerformanceTick {
        private CpuClock _c = new CpuClock();
        public PerformanceTick() { }

        private double _lastTick;
        public double Last {
            get {
                double lastTick = _lastTick;
                _lastTick = _c.TotalMilliSeconds;
                return _lastTick - lastTick;
            }
        }
    }
}
