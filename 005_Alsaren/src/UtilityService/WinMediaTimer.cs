/*
 * Periodic timer that calls a handler with a fixed argument every Interval milliseconds. The
 * timing goes through an ITimerProxy built by a static factory, by default the nested winmm class
 * over the Windows multimedia timer API. Setting Enable to true starts the proxy and false stops
 * it; changing Interval while enabled restarts it. Handler exceptions are logged and reported to
 * an IExceptionReporter service instead of escaping into the timer callback. Live instances are
 * kept in a static list for count logging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Utilities;
using Alsaren.Gc;

namespace UtilityService
{
    public class WinMediaTimer : IDisposable
    {
        /// <summary>
        /// Holds instances from construction until Dispose; the list is read only for the count
        /// logged when DebugTimer is set.
        /// </summary>
        private static readonly List<WinMediaTimer> WorkingItems = new List<WinMediaTimer>();

        public static bool DebugTimer = false;

        private readonly object _args;
        private readonly object _mutex = new object();

        private readonly Action<object> _innerTimeOutEventHandler;

        private bool _enabled;
        private int _minisecondInterval;
        private ITimerProxy _timerProxy;

        /// <summary>
        /// Shared by all instances; it is set on the first construction unless
        /// RegisterTimerProxyFactory ran earlier.
        /// </summary>
        private static Func<Action, ITimerProxy> _factory;

        public bool Enable
        {
            get { return _enabled; }
            set
            {
                // The flag is switched under _mutex, but the start or stop runs after the lock is
                // released and only on a real change, so setting the same value twice does
                // nothing.
                var changed = false;
                lock (_mutex)
                {
                    if (_enabled != value)
                    {
                        _enabled = value;
                        changed = true;
                    }
                }

                if (changed) OnEnableChanged(value);
            }
        }

        public int Interval
        {
            get { return _minisecondInterval; }
            set
            {
                // A new interval takes effect by stopping and starting the timer; while disabled,
                // it is only stored for the next start.
                if (_minisecondInterval != value)
                {
                    _minisecondInterval = value;
                    if (Enable)
                    {
                        Enable = false;
                        Enable = true;
                    }
                }
            }
        }

        /// <summary>
        /// An interval of 0 is accepted, and negative values throw. The timer is created here but
        /// does not start until Enable is set to true.
        /// </summary>
        public WinMediaTimer(Action<object> timeOutEventHandler, object args, int intervals)
        {
            if (timeOutEventHandler == null) throw new ArgumentNullException(nameof(timeOutEventHandler));
            if (intervals < 0) throw new ArgumentException("Invalid intervals.");

            _innerTimeOutEventHandler = timeOutEventHandler;
            _args = args;
            _minisecondInterval = intervals;
            Logger.ForceWriteLine("WinMediaTimer.cstr({0})", intervals);

            // A factory registered after this point affects only instances built later.
            if (_factory == null) _factory = winmm.CreateTimer;
            _timerProxy = _factory(OnTimeOut);

            lock (((ICollection) WorkingItems).SyncRoot) WorkingItems.Add(this);
        }

        public static void RegisterTimerProxyFactory(Func<Action, ITimerProxy> factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Stops the timer and removes the instance from WorkingItems; Enable keeps its value.
        /// </summary>
        public void Dispose()
        {
            StopTimer();

            lock (((ICollection) WorkingItems).SyncRoot)
            {
                WorkingItems.Remove(this);

                Logger.ForceWriteLineIf(DebugTimer, "Current working WinMediaTimer instance count:{0}.",
                    WorkingItems.Count);
            }

            GcAdapter.Instance.SuppressFinalize(this);
        }

        private void OnEnableChanged(bool enabled)
        {
            // Start or stop failures, such as timeSetEvent returning 0, are logged and reported
            // rather than thrown to the caller of the Enable setter. _enabled keeps the new value
            // even when the call failed.
            try
            {
                if (enabled) StartTimer();
                else StopTimer();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("mmTimer.OnTimeout failed. ex:{0}", ex);

                var service = ServiceManager.Instance.GetService<IExceptionReporter>();
                service?.ReportCriticalException(ex);
            }
        }

        private void OnTimeOut()
        {
            try
            {
                _innerTimeOutEventHandler(_args);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("mmTimer.OnTimeout2 failed. ex:{0}", ex);

                var service = ServiceManager.Instance.GetService<IExceptionReporter>();
                service?.ReportCriticalException(ex);
            }
        }

        private void StartTimer()
        {
            lock (_mutex)
            {
                _timerProxy.StartTimer(_minisecondInterval);
            }
        }

        private void StopTimer()
        {
            lock (_mutex)
            {
                _timerProxy.StopTimer();
            }
        }

        /// <summary>
        /// Multimedia-timer proxy: reads the device's supported period range, picks a resolution
        /// within it, and runs one periodic timer whose id is nonzero while running.
        /// </summary>
        private class winmm : ITimerProxy
        {
            public delegate void TimerEventHandler(uint id, uint msg, IntPtr userCtx, IntPtr rsv1, IntPtr rsv2);

            public struct TimeCaps
            {
                public uint wPeriodMin;
                public uint wPeriodMax;
            }

            public const uint TIME_KILL_SYNCHRONOUS = 256u;
            public const uint TIME_PERIODIC = 1u;

            /// <summary>
            /// Kept in a field so the delegate passed to timeSetEvent stays reachable as long as
            /// this object is, while native code may still call it.
            /// </summary>
            private readonly TimerEventHandler _mmTimerEventHandler;

            private readonly uint _resolution;
            private Action _timeOutAction;

            private uint _timerId;

            public winmm(Action timeOutAction)
            {
                var tc = new TimeCaps();
                var res = timeGetDevCaps(ref tc, (uint) Marshal.SizeOf(tc));
                if (res != 0)
                    throw new Exception("Error when timeGetDevCaps, res = " + res);

                // The configured resolution, default 10, is clamped into [wPeriodMin, wPeriodMax]:
                // with a range of 1 to 1000000, 10 stays 10 and 0 becomes 1.
                var myResolution = (uint) ResourceManager.GetValue("PostProcessing", "FlowTimerResolution", 10.0);
                _resolution = Math.Max(tc.wPeriodMin, Math.Min(myResolution, tc.wPeriodMax));
                Logger.ForceWriteLine("winmm.Resolution:{0}", _resolution);

                _mmTimerEventHandler = OnTimeOut;
                _timeOutAction = timeOutAction;
            }

            [DllImport("winmm.dll", SetLastError = true)]
            public static extern uint timeGetDevCaps(ref TimeCaps timeCaps, uint sizeTimeCaps);

            [DllImport("winmm.dll", SetLastError = true)]
            public static extern uint timeKillEvent(uint timerEventId);

            [DllImport("winmm.dll", SetLastError = true)]
            public static extern uint timeSetEvent(
                uint msDelay, uint msResolution, TimerEventHandler handler,
                IntPtr userCtx, uint eventType);

            public static winmm CreateTimer(Action timeOutAction)
            {
                return new winmm(timeOutAction);
            }

            private void OnTimeOut(uint id, uint msg, IntPtr userCtx, IntPtr rsv1, IntPtr rsv2)
            {
                try
                {
                    _timeOutAction();
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("mmTimer.OnTimeout2 failed. ex:{0}", ex);

                    var service = ServiceManager.Instance.GetService<IExceptionReporter>();
                    service?.ReportCriticalException(ex);
                }
            }

            public void StartTimer(int interval)
            {
                // A second start while running is ignored, so a new interval applies only after
                // StopTimer and then StartTimer.
                if (_timerId == 0)
                {
                    // Fires periodically; TIME_KILL_SYNCHRONOUS ensures no further event occurs
                    // once timeKillEvent has been called.
                    _timerId = timeSetEvent((uint) interval, _resolution, _mmTimerEventHandler, IntPtr.Zero,
                        TIME_KILL_SYNCHRONOUS | TIME_PERIODIC);
                    if (_timerId == 0)
                        throw new Exception("timeSetEvent has an error, see:" + Marshal.GetLastWin32Error());

                    Logger.ForceWriteLine(
                                          "MediaTimer start<{2}>, try change timer resolution to {0}ms, actual is {1}ms.",
                                          _resolution, TimerResolutionHelper.GetCurrentResolution(), interval);
                }
            }

            public void StopTimer()
            {
                if (_timerId != 0)
                {
                    timeKillEvent(_timerId);

                    Logger.ForceWriteLineIf(DebugTimer, "MediaTimer stop, current timer resolution is {0}ms.",
                        TimerResolutionHelper.GetCurrentResolution());

                    // Zeroing the id lets a later StartTimer create a new timer.
                    _timerId = 0;
                }
            }
        }
    }
}
