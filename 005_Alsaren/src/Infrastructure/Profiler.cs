/*
 * Helpers for measuring code. TimePerformance and AutoPerformance each create a CpuClock with the
 * object and read its elapsed milliseconds in Dispose, so the measured span runs from construction
 * to disposal, as in a using block. TimePerformance logs a warning once the cost reaches its
 * threshold, while AutoPerformance passes the cost to a native reporting call chosen by operating
 * system. MemoryMonitor records the process private memory at construction and reports later
 * growth. ProfilerBase fixes the message text when the object is built.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Alsaren.Infrastructure.Times;

// ReSharper disable once CheckNamespace
namespace Alsaren.Infrastructure
{
    public class Profiler
    {
        public static ProfilerEnum ProfilerLevel { get; set; }
    }

    public abstract class ProfilerBase
    {
        public string Message { get; private set; }

        public ProfilerBase(string message)
        {
            Message = message;
        }

        public ProfilerBase(string format, params object[] args)
        {
            // Formats immediately; a format that refers to more arguments than are given throws
            // FormatException here.
            Message = string.Format(format, args);
        }
    }

    public class MemoryMonitor
    {
        /// <summary>
        /// Unit MB
        /// </summary>
        private const double MB = 1024000;
        private double _originalMemoryInByte;

        public MemoryMonitor()
        {
            _originalMemoryInByte = Process.GetCurrentProcess().PrivateMemorySize64;
        }

        /// <summary>
        /// Example: a baseline of 100,000,000 bytes and a current 102,048,000 give 2,048,000 /
        /// 1,024,000 = 2.0; the result is negative when memory has shrunk.
        /// </summary>
        public double Delta => (Process.GetCurrentProcess().PrivateMemorySize64 - _originalMemoryInByte) / MB;
    }


    public class TimePerformance : ProfilerBase, IProfiler
    {
        private readonly double _threshold;
        private readonly CpuClock _enterTime = new CpuClock();

        public TimePerformance(string message, double threshold) : base(message)
        {
            _threshold = threshold;
        }

        public TimePerformance(double threshold, string format, params object[] args) : base(format, args)
        {
            _threshold = threshold;
        }

        #region Implementation of IDisposable
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            var cost = _enterTime.TotalMilliSeconds;
            // The comparison is inclusive: with a threshold of 50 a cost of exactly 50 ms is
            // logged.
            if (cost >= _threshold)
                Logger.ForceWriteLine(string.Format("Time performance warning: {0} expect less than {1} ms, exactly cost {2} ms.", Message, _threshold, cost));
        }
        #endregion
    }


    public class AutoPerformance : IDisposable
    {
        #region PInvoke
        /// <summary>
        /// ExactSpelling = true makes the runtime look up only the name ReportPerformance, without
        /// an A or W suffix.
        /// </summary>
        [DllImport("libAlsaren_VCL_Native.so", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "ReportPerformance")]
        private static extern void ReportPerformanceNative(string name, double value);
        [DllImport("VCL.dll", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "ReportPerformance")]
        private static extern void ReportPerformance(string name, double value);
        /// <summary>
        /// ReleasePerformance is bound only to the Windows library.
        /// </summary>
        [DllImport("VCL.dll", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "ReleasePerformance")]
        public static extern void ReleasePerformance();
        #endregion

        /// <summary>
        /// Time cost or value to be tracked.
        /// </summary>
        private readonly CpuClock _enterTime;
        private string _name;
        private const string NativeLibName = "libAlsaren_VCL_Native.so";
        private const string LibName = "VCL.dll";

        public AutoPerformance(string name)
        {
            _enterTime = new CpuClock();
            _name = name;
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            var cost = _enterTime.TotalMilliSeconds;
            Report(_name, cost);
        }

        #endregion

        /// <summary>
        /// Public, so any named value, not only a time, can be reported; if the chosen library
        /// cannot be loaded the first call throws DllNotFoundException.
        /// </summary>
        public static void Report(string name, double value)
        {
            // Windows binds ReportPerformance in VCL.dll, and other platforms bind the same entry
            // point in libAlsaren_VCL_Native.so.
            if (ServiceManager.Os.IsWin())
            {
                ReportPerformance(name, value);
            }
            else
            {
                ReportPerformanceNative(name, value);
            }
        }
    }
}
