/*
 * Runs every task queued to it one after another, in queue order, on a single thread created
 * through ThreadManager.Create. QueueTask appends to a list and signals the first of two events.
 * The thread loop waits on both events, takes the head of the list, runs it, then removes it.
 * Dispose signals the second event and waits for the loop, which ends only once the list is empty.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.DataManager.Threads;
using System.Security.Permissions;
using System.Security;

namespace UtilityService
{
    internal class MyTaskScheduler : TaskScheduler, IDisposable
    {
        /// <summary>
        /// Static, so every instance locks the same object even though each has its own task list.
        /// </summary>
        private static readonly object _mutex = new object();
        private readonly string _name;
        private Thread _executionThread;
        /// <summary>
        /// Index 0 means work is waiting and index 1 means shutdown; WaitIfEmpty relies on this
        /// order.
        /// </summary>
        private ManualResetEvent[] _schedulerEvents = new ManualResetEvent[2];
        /// <summary>
        /// Set when the execution thread leaves its loop, normally or by an exception; Dispose
        /// waits on it.
        /// </summary>
        private ManualResetEvent _threadCompleteEvent = new ManualResetEvent(false);

        public MyTaskScheduler(string name, ThreadPriority priority = ThreadPriority.Normal)
        {
            _name = name;
            _schedulerEvents[0] = new ManualResetEvent(false);
            _schedulerEvents[1] = new ManualResetEvent(false);
            _executionThread = ThreadManager.Create(string.Format("AlsarenUIScheduleThread<{0}>", name), ExecutionThread, null, priority); //执行TaskScheduler下所有的Task
        }

        private uint ExecutionThread(object args)
        {
            try
            {
                Logger.ForceWriteLine("Task manager Thread {0}<NativeId:{1}> is started", Thread.CurrentThread.Name, AppDomain.GetCurrentThreadId());
                while (true)
                {
                    if (WaitIfEmpty() == false)
                    {
                        Logger.WriteLineVerbose("Request to shutdown thread, current tasks:{0}", Tasks);
                        break;
                    }
                    Task task;
                    lock (_mutex)
                    {
                        // The head stays in the list while it runs, so the Tasks count includes
                        // it.
                        task = _currentTasks[0];
                    }

                    try
                    {
                        try
                        {
                            // TryExecuteTask stores a task's own exceptions in the task, so
                            // anything caught here is logged and rethrown, which ends the loop.
                            TryExecuteTask(task);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Unexcepted exception:{0}", ex);
                            throw;
                        }
                    }
                    finally
                    {
                        TryDequeue(task);
                    }

                }
            }
            finally
            {
                Logger.WriteLineVerbose("Thread {0} is over", Thread.CurrentThread.ManagedThreadId);
                _threadCompleteEvent.Set();
            }
            return 0;
        }

        private bool WaitIfEmpty()
        {
            lock (_mutex)
            {
                // The reset happens only while the list is empty and under the lock, so a task
                // queued afterwards sets the event again and is not missed.
                if (_currentTasks.Count == 0)
                {
                    _schedulerEvents[0].Reset();
                }
            }
            // WaitAny returns the lowest index among signaled events, so while tasks remain, index
            // 0 wins even after Dispose has set event 1. For example, with two tasks left at
            // shutdown, both run; the list then empties, event 0 is reset, and WaitAny returns 1.
            var index = WaitHandle.WaitAny(_schedulerEvents);
            return index == 0;
        }

        /// <summary>
        /// Queues a task to the scheduler.
        /// </summary>
        /// <param name="task">The task to be queued.</param>
        protected override void QueueTask(Task task)
        {
            lock (_mutex)
            {
                _currentTasks.Add(task);
                Logger.WriteLineVerbose("Task added");
                if (_currentTasks.Count > 0)
                {
                    _schedulerEvents[0].Set();
                }
            }
        }

        /// <summary>
        /// Tries to Execute the Task
        /// </summary>
        /// <param name="task">The task to Execute</param>
        /// <param name="taskWasPreviouslyQueued">If the task was previously in a queue</param>
        /// <returns>True if the task executed properly. False otherwise</returns>
        [SecurityCritical]
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Returning false means a task is never run on the thread that starts or waits for it;
            // it always goes through the queue to the execution thread.
            return false;
        }

        /// <summary>
        /// Tries to dequeue a Task.
        /// </summary>
        /// <param name="task">The task to try to dequeue.</param>
        /// <returns>True if it dequeues it. False otherwise.</returns>
        protected sealed override bool TryDequeue(Task task)
        {
            lock (_mutex)
            {
                Logger.WriteLineVerbose("Task removed");
                return _currentTasks.Remove(task);
            }
        }

        /// <summary>
        /// Maximum concurrency Levels
        /// </summary>
        public override int MaximumConcurrencyLevel
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets all the scheduled tasks
        /// </summary>
        /// <returns>An IEnumberable of the Task type of the tasks currently scheduled.</returns>
        protected override System.Collections.Generic.IEnumerable<Task> GetScheduledTasks()
        {
            lock (_mutex)
            {
                return _currentTasks.ToArray();
            }
        }

        /// <summary>
        /// Returns the number of the tasks on which are currently either scheduled or running.
        /// </summary>
        public int Tasks
        {
            get
            {
                lock (_mutex)
                {
                    return _currentTasks.Count;
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Queued tasks still run before the loop exits, so this waits as long as they take.
            _schedulerEvents[1].Set();
            while (_threadCompleteEvent.WaitOne(TimeSpan.FromMilliseconds(100)) == false)
            {
                // In 100 ms slices, and only when called on the main dispatcher's thread, calls
                // IdleHelper.DoEvents at Background priority between waits.
                if (ServiceManager.MainDispatcher.CheckAccess())
                    IdleHelper.DoEvents(DispatcherPriority.Background); 
                Logger.WriteLineInfo("Wait for task working thread {0} to complete", _name);
            }
        }

        #endregion

        private readonly System.Collections.Generic.List<Task> _currentTasks = new System.Collections.Generic.List<Task>();
    }
}
