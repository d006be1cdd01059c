/*
 * Debounces a callback: each BeginInvoke restarts a DispatcherTimer, so the action runs once,
 * delayAsMs after the latest call, on the timer's dispatcher at the given priority. With a delay
 * of zero or less, no timer is created and BeginInvoke runs the action at once, on the calling
 * thread. Cancel stops a pending timer. The three virtual hooks let subclasses observe begin,
 * cancel and execute.
 */
using System;
using System.Windows.Threading;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// 带一个固定超时时间的事件
    /// </summary>
    public class DelayAction
    {
        #region Members

        private readonly int _delayAsMs;

        private readonly Action _action;

        #endregion

        #region Properties

        /// <summary>
        /// 标记的对象
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 是否在等候执行
        /// </summary>
        public bool Pending
        {
            // False whenever no timer exists, which is the case for every delay of zero or less.
            get { return _timer != null && _timer.IsEnabled; }
        }

        private DispatcherTimer _timer;

        #endregion

        #region Public methods

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="delayAsMs">超时时间</param>
        /// <param name="priority">优先级</param>
        /// <param name="action">超时回调函数</param>
        /// <param name="dispatcher">可指定在哪个Dispatcher上运行超时回调函数</param>
        public DelayAction(int delayAsMs, DispatcherPriority priority, Action action, Dispatcher dispatcher = null)
        {
            _delayAsMs = delayAsMs;
            _action = action;

            // A delay of zero or less leaves _timer null, and every later branch then falls back
            // to running at once.
            if (_delayAsMs > 0)
            {
                if (dispatcher != null)
                {
                    _timer = new DispatcherTimer(priority, dispatcher);
                }
                else
                {
                    // This constructor binds to the dispatcher of the thread that builds the
                    // DelayAction, so the callback runs on that thread.
                    _timer = new DispatcherTimer(priority);
                }
                _timer.Interval = TimeSpan.FromMilliseconds(delayAsMs);
                _timer.Tick += OnTimeout;
            }
        }

        private void OnTimeout(object sender, EventArgs e)
        {
            OnExecuteAction();
            // Stopping before the action makes each start fire only once, and the action itself
            // may call BeginInvoke again to re-arm the timer.
            if (_timer != null)
                _timer.Stop();

            // A null action is allowed: the hooks still run, and nothing else happens.
            _action?.Invoke();
        }

        /// <summary>
        /// 开始执行事件(有超时器的话会重置)
        /// </summary>
        public void BeginInvoke()
        {
            OnBeginInvoking();
            if (_timer != null)
            {
                // Stop then Start resets the interval. With a 500 ms delay, calls at 0 ms and 300
                // ms give one run at about 800 ms.
                _timer.Stop();
                _timer.Start();
            }
            else
            {
                // Runs synchronously, so OnBeginInvoking, OnExecuteAction and the action all
                // finish before BeginInvoke returns.
                OnTimeout(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 取消事件
        /// </summary>
        public void Cancel()
        {
            OnCancel();

            if (_timer != null)
            {
                // With no timer there is nothing pending, so only the hook runs.
                _timer.Stop();
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Called when [execute action].
        /// </summary>
        protected virtual void OnExecuteAction()
        {
        }

        /// <summary>
        /// Called when [cancel].
        /// </summary>
        protected virtual void OnCancel()
        {
        }

        /// <summary>
        /// Called when [begin invoking].
        /// </summary>
        protected virtual void OnBeginInvoking()
        {
        }

        #endregion
    }
}
