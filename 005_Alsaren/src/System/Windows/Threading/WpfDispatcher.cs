/*
 * Adapts WPF's Dispatcher to IDispatcher: WpfDispatcher wraps one Dispatcher, converts each
 * VDispatcherPriority by casting it, and forwards invokes, timers and delay actions to it. Waits
 * either go to IdleHelper or push a nested DispatcherFrame that a timer ends, so the waiting
 * thread keeps processing messages. WpfDispatcherProvider and DispatcherExtensions build a fresh
 * wrapper for each call; the wrapper holds only the Dispatcher reference, so many wrappers may
 * share one dispatcher.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;

namespace System.Windows.Threading
{
    /// <summary>
    /// IDispatcher on a WPF Dispatcher. VDispatcherPriority has WPF's numbering, so a priority is
    /// passed on by its value. The waits pump the dispatcher through IdleHelper.
    /// </summary>
    public class WpfDispatcher : IDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public WpfDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        private static DispatcherPriority Wpf(VDispatcherPriority priority)
        {
            // A value with no DispatcherPriority counterpart passes this cast unchanged and is
            // rejected by the Dispatcher or DispatcherTimer call it reaches, which check
            // priorities.
            return (DispatcherPriority)priority;
        }

        public bool CheckAccess() => _dispatcher.CheckAccess();

        public void BeginInvoke(VDispatcherPriority priority, Action method) => _dispatcher.BeginInvoke(Wpf(priority), method);

        public void BeginInvoke<T>(VDispatcherPriority priority, Action<T> method, T arg) => _dispatcher.BeginInvoke(Wpf(priority), method, arg);

        public void BeginInvoke<T1, T2>(VDispatcherPriority priority, Action<T1, T2> method, T1 arg1, T2 arg2) =>
            _dispatcher.BeginInvoke(Wpf(priority), method, arg1, arg2);

        public void BeginInvoke(VDispatcherPriority priority, Delegate method, params object[] args) => _dispatcher.BeginInvoke(Wpf(priority), method, args);

        /// <summary>
        /// The overloads without a priority use WPF's default Send priority; called on the
        /// dispatcher's own thread, WPF runs the delegate directly.
        /// </summary>
        public void Invoke(Action method) => _dispatcher.Invoke(method);

        /// <summary>
        /// The Func is passed as a plain Delegate, so WPF returns its result as object and the cast
        /// unboxes or downcasts it to T2.
        /// </summary>
        public T2 Invoke<T1, T2>(Func<T1, T2> method, T1 arg) => (T2)_dispatcher.Invoke(method, arg);

        public void Invoke<T>(Action<T> method, T arg) => _dispatcher.Invoke(method, arg);

        public void Invoke<T1, T2>(Action<T1, T2> method, T1 arg1, T2 arg2) => _dispatcher.Invoke(method, arg1, arg2);

        public TResult Invoke<T1, T2, TResult>(Func<T1, T2, TResult> method, T1 arg1, T2 arg2) => (TResult)_dispatcher.Invoke(method, arg1, arg2);

        public void Invoke(Delegate method, params object[] args) => _dispatcher.Invoke(method, args);

        /// <summary>
        /// The argument order picks WPF's Invoke(Action, DispatcherPriority) overload; the Delegate
        /// forms below take the priority first.
        /// </summary>
        public void Invoke(VDispatcherPriority priority, Action method) => _dispatcher.Invoke(method, Wpf(priority));

        public void Invoke<T>(VDispatcherPriority priority, Action<T> method, T arg) => _dispatcher.Invoke(Wpf(priority), method, arg);

        public void Invoke<T1, T2>(VDispatcherPriority priority, Action<T1, T2> method, T1 arg1, T2 arg2) =>
            _dispatcher.Invoke(Wpf(priority), method, arg1, arg2);

        public void Invoke(VDispatcherPriority priority, Delegate method, params object[] args) => _dispatcher.Invoke(Wpf(priority), method, args);

        /// <summary>
        /// Uses WPF's generic Invoke&lt;TResult&gt;(Func&lt;TResult&gt;, DispatcherPriority), so no
        /// cast is needed.
        /// </summary>
        public TResult Invoke<TResult>(VDispatcherPriority priority, Func<TResult> method) => _dispatcher.Invoke(method, Wpf(priority));

        public TResult Invoke<T, TResult>(VDispatcherPriority priority, Func<T, TResult> method, T arg) => (TResult)_dispatcher.Invoke(Wpf(priority), method, arg);

        public object Invoke2(VDispatcherPriority priority, Delegate method, params object[] args) => _dispatcher.Invoke(Wpf(priority), method, args);

        public IDelayAction CreateDelayAction(TimeSpan delayTime, VDispatcherPriority priority, Action action, Action onBeginInvoking = null, Action onCancel = null)
        {
            // The cast truncates the span to whole milliseconds: 250.7 ms becomes 250.
            return CreateDelayAction((int)delayTime.TotalMilliseconds, priority, action, onBeginInvoking, onCancel);
        }

        public IDelayAction CreateDelayAction(int delayAsMs, VDispatcherPriority priority, Action action, Action onBeginInvoking = null, Action onCancel = null)
        {
            return new WpfDelayAction(delayAsMs, Wpf(priority), action, _dispatcher, onBeginInvoking, onCancel);
        }

        public IDispatcherTimer CreateTimer(VDispatcherPriority priority = VDispatcherPriority.Background)
        {
            return new WpfDispatcherTimer(Wpf(priority), _dispatcher);
        }

        public IDispatcherTimer CreateTimer(TimeSpan interval, VDispatcherPriority priority = VDispatcherPriority.Background)
        {
            // The timer is created stopped; setting Interval here does not start it.
            return new WpfDispatcherTimer(Wpf(priority), _dispatcher) { Interval = interval };
        }

        public bool UnsafeWait(double intervalAsSeconds, VDispatcherPriority priority = VDispatcherPriority.Background, bool dispatchProtection = true)
        {
            // dispatchProtection is not read, and the result is true whenever IdleHelper returns.
            IdleHelper.UnsafeWait(intervalAsSeconds, Wpf(priority));
            return true;
        }

        [Obsolete("Shall not use it. Try to design async strategy, or use DoModalAction+UnsafeWait")]
        public void DispatcherWait(double intervalAsSeconds, VDispatcherPriority priority = VDispatcherPriority.Background)
        {
            IdleHelper.Wait(intervalAsSeconds, Wpf(priority));
        }

        public void DoEvents(VDispatcherPriority priority = VDispatcherPriority.Background)
        {
            IdleHelper.DoEvents(Wpf(priority));
        }

        /// <summary>
        /// Pumps the dispatcher until the handle says to stop; it is checked every 10 ms.
        /// </summary>
        public void Wait(IWaitHandle waitSignal)
        {
            var frame = new DispatcherFrame();
            // The timer is started before PushFrame because PushFrame blocks; every tick copies
            // waitSignal.Continue into the frame, so a handle that says stop ends the wait within
            // about one tick plus any queued work ahead of a Background item.
            var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(10), DispatcherPriority.Background,
                (s, e) => frame.Continue = waitSignal.Continue, _dispatcher);
            timer.Start();
            Dispatcher.PushFrame(frame);
            // Stopped once the frame exits, so the tick no longer fires into a finished frame.
            timer.Stop();
        }

        public IDispatcherWaitAction CreateDispatcherWaitAction()
        {
            return new WpfDispatcherWaitAction(_dispatcher);
        }

        /// <summary>
        /// DelayAction that tells of its start and its cancel; IsBeginInvoking holds from
        /// BeginInvoke until the action runs or is cancelled.
        /// </summary>
        private class WpfDelayAction : DelayAction, IDelayAction
        {
            private readonly Action _onBeginInvoking;
            private readonly Action _onCancel;

            public WpfDelayAction(int delayAsMs, DispatcherPriority priority, Action action, Dispatcher dispatcher, Action onBeginInvoking, Action onCancel)
                : base(delayAsMs, priority, action, dispatcher)
            {
                _onBeginInvoking = onBeginInvoking;
                _onCancel = onCancel;
            }

            public bool IsBeginInvoking { get; private set; }

            protected override void OnBeginInvoking()
            {
                // Set before the callback runs, so _onBeginInvoking sees IsBeginInvoking as true;
                // a null callback is skipped.
                IsBeginInvoking = true;
                _onBeginInvoking?.Invoke();
            }

            protected override void OnExecuteAction()
            {
                IsBeginInvoking = false;
            }

            protected override void OnCancel()
            {
                // Cleared before _onCancel runs, so the callback already sees false.
                IsBeginInvoking = false;
                _onCancel?.Invoke();
            }
        }

        private class WpfDispatcherTimer : DispatcherTimer, IDispatcherTimer
        {
            public WpfDispatcherTimer(DispatcherPriority priority, Dispatcher dispatcher) : base(priority, dispatcher)
            {
            }
        }

        /// <summary>
        /// BeginWait pumps the dispatcher until Commit or the timeout; EndWait stops the timer.
        /// </summary>
        private class WpfDispatcherWaitAction : IDispatcherWaitAction
        {
            private readonly Dispatcher _dispatcher;
            private DispatcherFrame _frame;
            private DispatcherTimer _timer;

            public WpfDispatcherWaitAction(Dispatcher dispatcher)
            {
                _dispatcher = dispatcher;
            }

            public void BeginWait(TimeSpan timeout)
            {
                _frame = new DispatcherFrame();
                // Send is WPF's highest priority, so the timeout tick is handled ahead of other
                // queued work; all the tick does is call Commit.
                _timer = new DispatcherTimer(timeout, DispatcherPriority.Send, (s, e) => Commit(), _dispatcher);
                _timer.Start();
                // Blocks here, processing messages, until Commit sets Continue to false, whether
                // the caller's code calls it or the timer does; the timer keeps running after this
                // returns.
                Dispatcher.PushFrame(_frame);
            }

            public void Commit()
            {
                // Before BeginWait there is no frame, so a Commit made then does nothing.
                if (_frame != null)
                {
                    _frame.Continue = false;
                }
            }

            public void EndWait()
            {
                // This is the only place the timer is stopped, so EndWait has to follow each
                // BeginWait for the timer to stop.
                _timer?.Stop();
            }
        }
    }

    /// <summary>
    /// Dispatchers of the WPF threads: Main is ServiceManager.MainDispatcher.
    /// </summary>
    public class WpfDispatcherProvider : IDispatcherProvider
    {
        /// <summary>
        /// A new wrapper on every read; it holds only the dispatcher reference.
        /// </summary>
        public IDispatcher Main => new WpfDispatcher(ServiceManager.MainDispatcher);

        /// <summary>
        /// Dispatcher.CurrentDispatcher makes a dispatcher for the calling thread if it has none.
        /// </summary>
        public IDispatcher DispatcherFromCurrentThread() => new WpfDispatcher(Dispatcher.CurrentDispatcher);
    }

    /// <summary>
    /// The IDispatcher calls that callers make on ServiceManager.MainDispatcher.
    /// </summary>
    public static class DispatcherExtensions
    {
        public static void BeginInvoke<T>(this Dispatcher dispatcher, VDispatcherPriority priority, Action<T> method, T arg)
        {
            // Works on any Dispatcher, not only the main one, through a throwaway wrapper.
            new WpfDispatcher(dispatcher).BeginInvoke(priority, method, arg);
        }

        public static IDelayAction CreateDelayAction(this Dispatcher dispatcher, int delayAsMs, VDispatcherPriority priority, Action action,
            Action onBeginInvoking = null, Action onCancel = null)
        {
            return new WpfDispatcher(dispatcher).CreateDelayAction(delayAsMs, priority, action, onBeginInvoking, onCancel);
        }
    }
}
