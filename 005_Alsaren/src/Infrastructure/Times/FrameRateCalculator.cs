/*
 * Measures how often Push is called by counting calls within a window on CpuClock.Current. Once at
 * least 1.0 has elapsed, FrameRate becomes calls divided by elapsed time and a new window starts.
 * Logging is forced on by a global or a per-title DebugLog setting.
 */
using System; 
using Alsaren.Infrastructure.Times; 
using Alsaren.Infrastructure;

namespace Alsaren.Infrastructure.Times { 
    public class FrameRateCalculator {
        private readonly String _title;
        private Int32 _counter;
        private Double _startTick;
        private Boolean _debugMe;
        public Double FrameRate { get; private set; }

        public FrameRateCalculator(String title) {
            _title = title;
            _startTick = CpuClock.Current;
            // Either the shared flag or the one suffixed with this title turns on logging.
            _debugMe = ResourceManager.GetValue<Boolean>("DebugLog", "DebugFrameRate", false)
                || ResourceManager.GetValue<Boolean>("DebugLog", "DebugFrameRate_" + title, false);
        }

        public void Push() {
            _counter++;
            double current = CpuClock.Current;

            // The span is taken as absolute, so a clock value below the start still closes the
            // window.
            double span = Math.Abs(current - _startTick);
            if (span >= 1.0) {
                // For example, 30 pushes over a span of 1.2 give 25. FrameRate stays 0 until the
                // first window closes.
                this.FrameRate = ((double)_counter) / span;
                Logger.ForceWriteLineIf(_debugMe, "{0}.FrameRate:{1}", _title, FrameRate);
                _startTick = current;
                _counter = 0;
            }
            Logger.ForceWriteLineIf(_debugMe, "{0}.Push", _title);
        }
    }
}
