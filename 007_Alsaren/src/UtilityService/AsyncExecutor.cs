/*
 * Runs an action once on a thread made by ThreadManager.Create. If the action finishes without
 * throwing, a completion callback is posted to the main dispatcher. Abort and Join act on that
 * thread, and exceptions from the action are logged rather than rethrown.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.DataManager.Threads;

namespace UtilityService
{
    public class AsyncExecutor
    {
        private readonly string _actionName;
        private readonly Action _action;
        private readonly Action<AsyncExecutor> _actionDone;
        private readonly ThreadPriority _priority;
        private Thread _executeThread;

        public AsyncExecutor(string actionName, Action action, Action<AsyncExecutor> actionDone = null, ThreadPriority priority = ThreadPriority.Normal)
        {
            _actionName = actionName;
            _action = action;

            _actionDone = actionDone;
            _priority = priority;
        }

        /// <summary>
        /// 执行这个动作
        /// </summary>
        public void ExecuteAction()
        {
            // Each call makes a new thread and overwrites the stored one, so Abort and Join reach
            // only the latest.
            _executeThread = ThreadManager.Create(_actionName, ExecuteProc, null, _priority);
        }

        /// <summary>
        /// 退出执行线程
        /// </summary>
        public void Abort()
        {
            if (_executeThread != null)
            {
                try
                {
                    // The field is nulled only if Abort returns without throwing, so a Join after
                    // a successful Abort returns at once.
                    _executeThread.Abort();
                    _executeThread = null;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineWarning("ExecuteThread is terminate with exception:{0}", ex.Message); 
                }
            }
        }

        /// <summary>
        /// 等待线程执行完成
        /// </summary>
        public void Join()
        {
            if (_executeThread != null)
            {
                try
                {
                    // Blocks with no timeout until the thread ends; exceptions are logged with
                    // their message only.
                    _executeThread.Join();
                }
                catch (Exception ex)
                {
                    Logger.WriteLineWarning("ExecuteThread Join with exception:{0}", ex.Message); 
                }
            }
        }

        private uint ExecuteProc(object o)
        {
            if (_action != null)
            {
                try
                {
                    _action();
                    // Reached only after the action returned normally. BeginInvoke queues the
                    // callback at Background priority without waiting for it and passes this
                    // executor as its argument.
                    if (_actionDone != null)
                        ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, _actionDone, this); 
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Error when execute {0}, message:{1}", _actionName, ex.Message);
                }
            }
            return 0;
        }
    }
}
