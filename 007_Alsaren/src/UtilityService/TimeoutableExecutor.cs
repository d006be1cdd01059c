/*
 * Runs an action on a new thread and blocks the caller for up to a given number of milliseconds.
 * If the action has not ended by then, Timeout runs the fallback action, or throws
 * TimeoutException when there is none, and aborts the worker. The caller and the worker share
 * _ended and _waitEvent.
 */
using System;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.DataManager.Threads;

namespace UtilityService
{
    public class TimeoutableExecutor
    {
        private readonly string _actionName;
        private readonly Action _action;
        private readonly Action _timeoutAction;
        private Thread _executeThread;
        /// <summary>
        /// Set by the worker when the action returns or throws, and by Timeout; it decides whether
        /// a timeout still needs handling.
        /// </summary>
        private bool _ended;
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);

        public TimeoutableExecutor(string actionName, Action action, Action timeoutAction = null)
        {
            _ended = false;
            _actionName = actionName;
            _action = action;
            _timeoutAction = timeoutAction;
        }

        /// <summary>
        /// 执行这个动作
        /// </summary>
        /// <param name="timeout">超时设定(单位是毫秒)</param>
        public void ExecuteAction(int timeout)
        {
            _waitEvent.Reset(); 
            _ended = false;
            _executeThread = ThreadManager.Create(_actionName, ExecuteProc);
            // For example, with a timeout of 500 and an action taking 2 s, the wait returns false
            // at 500 ms and Timeout runs.
            var result = _waitEvent.WaitOne(timeout);
            if (!result)
            {
                if (_ended == false)
                    Timeout();
            }
        }

        /// <summary>
        /// 按下动作超时之后执行的动作
        /// </summary>
        public void Timeout()
        {
            try
            {
                if (this._timeoutAction != null)
                {
                    _timeoutAction();
                }
                else 
                {
                    // With no fallback, this exception passes through the finally below and out of
                    // ExecuteAction to its caller.
                    throw new TimeoutException(string.Format("Execute {0} timeout.", _actionName));
                }
            }
            finally
            {
                if (_executeThread != null && _ended == false)
                {
                    try
                    {
                        _executeThread.Abort();
                        _waitEvent.Set();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineWarning("ExecuteThread is terminate with exception:{0}", ex.Message);
                    }
                }
                _ended = true;
            }
        }

        /// <summary>
        /// 线程过程
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private uint ExecuteProc(object o)
        {
            if (_action != null)
            {
                try
                {
                    _action();
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Error when execute {0}, message:{1}", _actionName, ex.Message);
                }
                finally
                {
                    // Set before _waitEvent, so a caller that wakes on the event sees the action
                    // as ended. With a null action, _ended stays false but the event is still set.
                    _ended = true;
                }
            }
            _waitEvent.Set();
            return 0;
        }
    }
}
