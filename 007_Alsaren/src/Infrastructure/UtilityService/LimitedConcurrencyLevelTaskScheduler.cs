using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Alsaren.Infrastructure.UtilityService
{
    /// <summary>
    /// Scheduler that runs tasks in FIFO order on thread-pool threads, with at most
    /// _maxDegreeOfParallelism of them working at once.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {

        /// <summary>
        /// Set only on this scheduler's worker threads, so inlining is allowed only there.
        /// </summary>
        [ThreadStatic]
        private static bool _currentThreadIsProcessingItems;
        private readonly int _maxDegreeOfParallelism;
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        /// <summary>
        /// Counts the workers that are queued or running; it is changed only under the _tasks lock.
        /// </summary>
        private int _delegatesQueuedOrRunning = 0;
        /// <summary>
        /// Time of the last backlog warning, with 0 meaning no warning is pending.
        /// </summary>
        private int _lastTime = 0;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
            _maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        /// <summary>
        /// Queues a task to the scheduler.
        /// </summary>
        /// <param name="task">The task to be queued.</param>
        protected sealed override void QueueTask(Task task)
        {
            // Add the task to the list of tasks to be processed.  If there aren't enough
            // delegates currently queued or running to process tasks, schedule another.
            lock (_tasks)
            {
                _tasks.AddLast(task);
                MonitorQueuedTasks(_tasks.Count);
                // A new worker is started only below the cap; otherwise a running worker picks the
                // task up from the list.
                if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism)
                {
                    ++_delegatesQueuedOrRunning;

                    NotifyThreadPoolOfPendingWork();

                }
            }
        }

        private void MonitorQueuedTasks(int currentTasks)
        {
            // The backlog warning fires once the queue holds at least twice the cap, for example 8
            // tasks with a cap of 4.
            if (currentTasks < _maxDegreeOfParallelism * 2)
            {
                _lastTime = 0;
            }
            else
            {
                // Repeats the warning at most about every 2 seconds while the backlog lasts.
                if (_lastTime == 0 || (Environment.TickCount - _lastTime > 2000))
                {
                    Logger.WriteLineError("AsyncTaskManager.MonitorQueuedTasks. too many tasks({0}:{1}) are in queue", currentTasks, _maxDegreeOfParallelism);
                    _lastTime = Environment.TickCount;
                }
            }
        }

        private void NotifyThreadPoolOfPendingWork()
        {
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                // Note that the current thread is now processing work items.
                // This is necessary to enable inlining of tasks into this thread.
                _currentThreadIsProcessingItems = true;
                try
                {
                    // Process all available items in the queue.
                    while (true)
                    {
                        // The task is taken under the lock but run outside it, so other threads
                        // can keep queueing.
                        Task item;

                        lock (_tasks)
                        {
                            // When there are no more items to be processed,
                            // note that we're done processing, and get out.
                            if (_tasks.Count == 0)
                            {
                                // The count drops in the same lock that found the list empty, so a
                                // task queued just after this will start a new worker.
                                --_delegatesQueuedOrRunning;
                                break;
                            }

                            // Get the next item from the queue
                            item = _tasks.First.Value;
                            // Removing the first item keeps the tasks in the order they were
                            // queued.
                            _tasks.RemoveFirst();
                        }

                        // Execute the task we pulled out of the queue
                        TryExecuteTask(item);
                    }
                }
                // We're done processing items on the current thread
                finally { _currentThreadIsProcessingItems = false; }
            }, null);
        }

        /// <summary>
        /// Attempts to execute the specified task on the current thread.
        /// </summary>
        /// <param name="task">The task to be executed.</param>
        /// <returns>Whether the task could be executed on the current thread.</returns>
        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // If this thread isn't already processing a task, we don't support inlining
            if (!_currentThreadIsProcessingItems) return false;

            // If the task was previously queued, remove it from the queue
            if (taskWasPreviouslyQueued) TryDequeue(task);

            // Try to run the task.
            return TryExecuteTask(task);
        }

        /// <summary>
        /// Attempts to remove a previously scheduled task from the scheduler.
        /// </summary>
        /// <param name="task">The task to be removed.</param>
        /// <returns>Whether the task could be found and removed.</returns>
        protected sealed override bool TryDequeue(Task task)
        {
            // A task already taken by a worker is no longer in the list, so this returns false for
            // it.
            lock (_tasks) return _tasks.Remove(task);
        }

        /// <summary>
        /// Gets the maximum concurrency level supported by this scheduler.
        /// </summary>
        public sealed override int MaximumConcurrencyLevel { get { return _maxDegreeOfParallelism; } }

        /// <summary>
        /// Gets an enumerable of the tasks currently scheduled on this scheduler.
        /// </summary>
        /// <returns>An enumerable of the tasks currently scheduled.</returns>
        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            bool lockTaken = false;
            try
            {
                // Waits for nothing; if the list is busy it throws NotSupportedException instead
                // of blocking.
                Monitor.TryEnter(_tasks, ref lockTaken);
                if (lockTaken) return _tasks.ToArray();
                else throw new NotSupportedException();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_tasks);
            }
        }
    }
}
