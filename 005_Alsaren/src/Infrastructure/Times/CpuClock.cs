using System.Diagnostics;

namespace Alsaren.Infrastructure.Times
{
    /// <summary>
    /// High-resolution clock. Current is the machine's running time in seconds; an instance
    /// measures the time since it was made.
    /// </summary>
    public class CpuClock
    {
        private readonly long _start = Stopwatch.GetTimestamp();

        public static double Current
        {
            get { return (double)Stopwatch.GetTimestamp() / Stopwatch.Frequency; }
        }

        public double TotalSeconds
        {
            get { return (double)(Stopwatch.GetTimestamp() - _start) / Stopwatch.Frequency; }
        }

        public double TotalMilliSeconds
        {
            get { return TotalSeconds * 1000; }
        }
    }
}
