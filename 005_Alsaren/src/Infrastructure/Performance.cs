using Alsaren.Infrastructure.Times;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// Times a scope. When Profiler.ProfilerLevel holds the Performance flag, Dispose logs the
    /// message with the milliseconds spent.
    /// </summary>
    public class Performance : ProfilerBase, IProfiler
    {
        private readonly CpuClock _enterTime = new CpuClock();

        public Performance(string message) : base(message)
        {
        }

        public Performance(string format, params object[] args) : base(format, args)
        {
        }

        public void Dispose()
        {
            if ((Profiler.ProfilerLevel & ProfilerEnum.Performance) == ProfilerEnum.Performance)
            {
                Logger.ForceWriteLine("Performance: {0} cost {1:F1} ms", Message, _enterTime.TotalMilliSeconds);
            }
        }
    }
}
