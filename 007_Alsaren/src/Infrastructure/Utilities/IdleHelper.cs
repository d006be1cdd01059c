/*
 * Blocks the calling UI thread without freezing it by running a nested dispatcher loop with
 * Dispatcher.PushFrame until something sets the frame's Continue to false. Wait queues a polling
 * callback at a given priority that re-queues itself until the interval has passed. UnsafeWait
 * ends its frame from a DispatcherTimer tick or a CancelToken. DoEvents queues one callback, so
 * pending work of higher priority runs before the frame ends. Wait and UnsafeWait log when the
 * elapsed time passes the expected time plus SpentTimeThreshold, and DoEvents does so through the
 * nested DispatcherMonitor. Each method logs exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Threading;
using System.Reflection;

namespace Alsaren.Infrastructure.Utilities
{
    public class IdleHelper
    {
        /// <summary>
        /// State carried through every re-queued IsContinue call: the frame to end, the interval in
        /// seconds, the starting TickCount and the priority to re-queue at.
        /// </summary>
        internal class WaitToken
        {
            public DispatcherFrame Frame { get; private set; }
            public double Intervals { get; private set; }
            public int OldTicks { get; private set; }
            public DispatcherPriority Priority { get; private set; }

            public WaitToken(double intervals, int original, DispatcherFrame frame, DispatcherPriority priority)
            {
                Intervals = intervals;
                OldTicks = original;
                Frame = frame;
                Priority = priority;
            }
        }


        /// <summary>
        /// intervals is in seconds. The call returns only after IsContinue clears Continue, so
        /// higher-priority work that keeps the queue busy stretches the wait beyond intervals.
        /// </summary>
        public static void Wait(double intervals, DispatcherPriority priority)
        {
            try
            {
                var frame = new DispatcherFrame();
                var oldTicks = Environment.TickCount;

                DispatcherOperationCallback callback = IsContinue;
                WaitToken token = new WaitToken(intervals, oldTicks, frame, priority);
                // Queues only the first check; IsContinue re-queues itself while the interval has
                // not passed.
                Dispatcher.CurrentDispatcher.BeginInvoke(token.Priority, callback, token);

                Logger.WriteLineInfo("IdleHelper.Wait start in {0}", Environment.TickCount);
                Dispatcher.PushFrame(frame);
                var newTicks = Environment.TickCount;
                Logger.WriteLineInfo("IdleHelper.Wait end in {0}", newTicks);

                var warnDelay = ResourceManager.GetValue("DispatcherMonitor", "SpentTimeThreshold", 500);
                // The comparison is in milliseconds. For example, intervals 0.2 with the default
                // 500 logs once more than 700 ms have passed. The int subtraction stays correct
                // across a TickCount wrap-around because arithmetic is unchecked.
                if (newTicks - oldTicks > intervals * 1000 + warnDelay)
                {
                    Logger.WriteLineError("IdleHelper.Wait(p:{0}) spent too much time, expect:{1} ms, actual:{2} ms",
                                          priority, (int)(intervals * 1000), newTicks - oldTicks);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Exception happens on Wait.\r\n{0}", e);
            }
        }
        
        /// <summary>
        /// Polls at Background priority, so queued work of higher priority runs before each check.
        /// </summary>
        public static void Wait(double intervals)
        {
            Wait(intervals, DispatcherPriority.Background);
        }

        /// <summary>
        /// Ends an UnsafeWait early from a callback run inside its frame. Cancel needs Associate to
        /// have run first, because it uses both fields without a null check.
        /// </summary>
        public class CancelToken
        {
            public bool Canceled { get; private set; }
            private DispatcherTimer _timer;
            private DispatcherFrame _frame;

            internal void Associate(DispatcherTimer timer, DispatcherFrame frame)
            {
                if (timer == null)
                    throw new ArgumentNullException("timer");
                if (frame == null)
                    throw new ArgumentNullException("frame");
                _timer = timer;
                _frame = frame;
            }

            /// <summary>
            /// Canceled lets the caller tell a cancel from a timeout. The timer is stopped so it
            /// cannot tick after the wait has ended.
            /// </summary>
            public void Cancel()
            {
                Canceled = true;
                _timer.Stop();
                _frame.Continue = false;
            }
        }

        /// <summary>
        /// A null token leaves the timer as the only way to end the wait.
        /// </summary>
        public static void UnsafeWait(double intervals, DispatcherPriority priority = DispatcherPriority.Background)
        {
            UnsafeWait(intervals, null, priority);
        }

        /// <summary>
        /// The frame ends from a DispatcherTimer tick rather than from a re-queued polling
        /// callback, and the timer's priority decides when that tick is handled. The frame rides in
        /// the timer's Tag so the shared static OnTimeout can find it.
        /// </summary>
        public static void UnsafeWait(double intervals, CancelToken cancelToken, DispatcherPriority priority = DispatcherPriority.Background)
        {
            try
            {
                var frame = new DispatcherFrame();
                var timer = new DispatcherTimer(priority)
                {
                    Interval = TimeSpan.FromSeconds(intervals),
                    Tag = frame
                };
                if (cancelToken != null)
                {
                    // Associated before Start, so a cancel issued from any callback inside the
                    // frame finds both fields set.
                    cancelToken.Associate(timer, frame);
                }
                timer.Tick += OnTimeout;

                timer.Start();
                var oldTicks = Environment.TickCount;
                Dispatcher.PushFrame(frame);
                var newTicks = Environment.TickCount;
                Logger.WriteLineInfo("IdleHelper.UnsafeWait end in {0}", newTicks);


                var warnDelay = ResourceManager.GetValue("DispatcherMonitor", "SpentTimeThreshold", 500);
                if (newTicks - oldTicks > intervals * 1000 + warnDelay)
                {
                    Logger.WriteLineError("IdleHelper.UnsafeWait(p:{0}) spent too much time, expect:{1} ms, actual:{2} ms",
                                          priority, (int)(intervals * 1000), newTicks - oldTicks);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Exception happens on UnsafeWait.\r\n{0}", e);
            }
        }

        /// <summary>
        /// The frame is recovered from Tag. Stopping the timer keeps it from ticking again after
        /// the wait has returned.
        /// </summary>
        private static void OnTimeout(object sender, EventArgs e)
        {
            var timer = (DispatcherTimer)sender;
            var frame = (DispatcherFrame)timer.Tag;

            timer.Stop();
            frame.Continue = false;
        }

        /// <summary>
        /// ExitFrame is queued at priority, so pending operations of higher priority run before it
        /// ends the frame. The Send-priority timer is set to 1.5 times SpentTimeThreshold (750 ms
        /// with the default 500). It is started only when DoEventsAllowTimeout is true, and then
        /// ends the frame even if the queued callback never runs.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents(DispatcherPriority priority = DispatcherPriority.Background)
        {
            try
            {
                Logger.WriteLineInfo("Do events start");
                var frame = new DispatcherFrame();
                var warnDelay = ResourceManager.GetValue("DispatcherMonitor", "SpentTimeThreshold", 500);
                var timer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(warnDelay*1.5),
                    Tag = frame
                };
                timer.Tick += OnDoEventsTimeout;

                // Disposed after PushFrame returns, so it measures the whole nested loop and logs
                // it when it runs longer than SpentTimeThreshold.
                using (new DispatcherMonitor(string.Format("DoEvents, p:{0}", priority)))
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(priority,
                                                             new DispatcherOperationCallback(ExitFrame), new DoEventsContext(timer, frame));
                    if (ResourceManager.GetValue("DispatcherMonitor", "DoEventsAllowTimeout", false))
                    {
                        timer.Start();
                    }

                    Dispatcher.PushFrame(frame);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Exception happens on DoEvents.\r\n{0}", e);
            }
        }

        /// <summary>
        /// Pairs the timer and frame so that both the queued callback and the timeout handler can
        /// reach ExitFrame.
        /// </summary>
        internal class DoEventsContext
        {
            public DispatcherTimer Timer { get; private set; }
            public DispatcherFrame Frame { get; private set; }

            public DoEventsContext(DispatcherTimer timer, DispatcherFrame frame)
            {
                Timer = timer;
                Frame = frame;
            }
        }

        private static void OnDoEventsTimeout(object sender, EventArgs e)
        {
            var timer = (DispatcherTimer)sender;
            var frame = (DispatcherFrame)timer.Tag;

            timer.Stop();

            // The timer is already stopped here, so ExitFrame takes its else branch and logs a
            // forced end.
            ExitFrame(new DoEventsContext(timer, frame));
        }

        /// <summary>
        /// Only the first caller acts: it sets Continue to false, and a later caller sees it
        /// already false and does nothing. An enabled timer means the queued callback came first,
        /// so the timer is stopped before it can fire. A disabled timer means the timeout fired or
        /// the timer was never started.
        /// </summary>
        private static object ExitFrame(object context)
        {
            var me = ((DoEventsContext)context);
            DispatcherFrame frame = me.Frame;
            if (frame.Continue)
            {
                if (me.Timer.IsEnabled)
                {
                    me.Timer.Stop();
                    Logger.WriteLineInfo("Do events end");
                }
                else
                {
                    Logger.ForceWriteLine("Do events force end");
                }

                frame.Continue = false;
            }
            return null;
        }

        /// <summary>
        /// Compares elapsed milliseconds with the interval. For example, with intervals 0.5 and 300
        /// ms elapsed, Continue stays true and the check is queued again at the same priority. At
        /// 500 ms or more it becomes false and PushFrame returns.
        /// </summary>
        private static object IsContinue(object data)
        {
            WaitToken token = (WaitToken)data;
            bool fContinue = (Environment.TickCount - token.OldTicks) < token.Intervals * 1000;

            token.Frame.Continue = fContinue;
            if (fContinue)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(token.Priority, new DispatcherOperationCallback(IsContinue), data);
            }
            return null;
        }

        /// <summary>
        /// Measures the time from construction to Dispose. Operations are recorded only when the
        /// constructor subscribed, which needs _observed or a positive OperationsThreshold.
        /// </summary>
        public class DispatcherMonitor : IDisposable
        {
            private readonly string _description;
            private readonly int _monitorThreadholdInMs;
            private readonly int _operationsThreshold;
            private Dispatcher _current;
            private int _startTime;

            private List<string> _monitorInfo;

            private FieldInfo _methodType;
            /// <summary>
            /// Static and shared by every instance. Once any monitor passes its time limit this
            /// becomes true and nothing here resets it, so all later monitors subscribe and record
            /// operations.
            /// </summary>
            private static bool _observed;

            private static void ObserveOperations(bool onIt)
            {
                _observed = onIt;
            }

            public DispatcherMonitor(string description)
            {
                _monitorThreadholdInMs = ResourceManager.GetValue("DispatcherMonitor", "SpentTimeThreshold", 500);
                _operationsThreshold = ResourceManager.GetValue("DispatcherMonitor", "OperationsThreshold", 0);

                _monitorInfo = new List<string>();

                _description = description;
                _startTime = Environment.TickCount;
                _current = Dispatcher.CurrentDispatcher;

                if (_current != null && (_observed || _operationsThreshold > 0))
                {
                    _methodType = typeof(DispatcherOperation).GetField("_method", BindingFlags.Instance | BindingFlags.NonPublic);

                    _current.Hooks.OperationCompleted += OnOperationCompleted;
                }
            }

            private void OnOperationCompleted(object sender, DispatcherHookEventArgs e)
            {
                if (e.Operation != null)
                {
                    Monitor(e.Operation.GetType(), e.Operation);
                }
            }

            public void Dispose()
            {
                if (_current != null)
                {
                    if (_observed || _operationsThreshold > 0)
                    {
                        _current.Hooks.OperationCompleted -= OnOperationCompleted;
                    }

                    int ticks = (Environment.TickCount - _startTime);
                    if (ticks > _monitorThreadholdInMs)
                    {
                        Logger.ForceWriteLine("IdleHelper.DispatcherMonitor({0}), time:{1} ms\r\n", _description, ticks);
                        // Runs before the check below, so that check is always true here and the
                        // recorded list is written whenever the time limit is passed.
                        ObserveOperations(true);
                        if (_observed || (_operationsThreshold > 0 && _monitorInfo.Count > _operationsThreshold))
                        {
                            StringBuilder builder = new StringBuilder();

                            builder.AppendFormat(
                                "IdleHelper.DispatcherMonitor({0}), time:{1} ms, observed items:{2}\r\n", _description,
                                ticks, _monitorInfo.Count);
                            for (int i = 0; i < _monitorInfo.Count; i++)
                            {
                                builder.AppendLine(_monitorInfo[i]);
                            }

                            Logger.ForceWriteLine("{0}", builder.ToString());
                        }
                    }
                }
            }

            /// <summary>
            /// Records one line per completed operation whose delegate has a target instance, with
            /// the time to the millisecond, the target and the method. Delegates with a null Target
            /// are skipped.
            /// </summary>
            public void Monitor(Type t, object obj)
            {
                Delegate d = _methodType.GetValue(obj) as Delegate;
                if (d != null && d.Target != null)
                {
                    var dt = DateTime.Now;
                    _monitorInfo.Add(
                            string.Format("[{0},{1:d3}]-{2},{3}",
                                      dt.ToLongTimeString(), dt.Millisecond, d.Target, d.Method));
                }
            }
        }
    }
}
