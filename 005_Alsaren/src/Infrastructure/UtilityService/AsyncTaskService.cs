/*
 * Runs background actions on a scheduler that caps how many run at once. AsyncTaskManager builds a
 * TaskFactory over LimitedConcurrencyLevelTaskScheduler. The Action overload of QueueUserWorkItem
 * tracks each task in a list until it finishes; CompletedAllTask polls that list and CancelAllTask
 * clears it. The scheduler keeps its own queue and posts at most the maximum number of thread-pool
 * work items, each of which drains the queue until it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.Infrastructure.Times;

namespace Alsaren.Infrastructure.UtilityService
{
    public class AsyncTaskManager
    {
        private static AsyncTaskManager _default;
        private LimitedConcurrencyLevelTaskScheduler _lcts;
        private TaskFactory _factory;
        /// <summary>
        /// Static, so every AsyncTaskManager shares one token source, and each constructor replaces
        /// it.
        /// </summary>
        private static CancellationTokenSource _tokenSource;
        private static readonly object _mutex = new object(); // Used for synchronization.
        /// <summary>
        /// Tracks only tasks queued through the Action overload.
        /// </summary>
        private readonly LinkedList<Task> _tasks;

        public bool Busy
        {
            // With a maximum of 4, Busy turns true once 4 tracked tasks are unfinished.
            get { return _tasks.Count >= this._lcts.MaximumConcurrencyLevel; }
        }

        public AsyncTaskManager(string name,int concurrentLevel)
        {
            _tasks = new LinkedList<Task>();
            this.Name = name;
            _lcts = new LimitedConcurrencyLevelTaskScheduler(concurrentLevel);
            _factory = new TaskFactory(_lcts);
            _tokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Tasks queued here are not tracked, take no cancellation token and have their exceptions
        /// unlogged, so CompletedAllTask does not wait for them.
        /// </summary>
        public bool QueueUserWorkItem(Action<Object> action, Object value)  
        {
            this._factory.StartNew(action, value);
             
            return true;
            
        }

        /// <summary>
        /// 异步任务管理器的名称
        /// </summary>
        public String Name
        {
            get;
            private set;
        }

        public static AsyncTaskManager Instance
        {
            get
            {
                lock (_mutex)
                {
                    if (_default == null)
                    {
                        // A value below 1 makes the scheduler constructor throw
                        // ArgumentOutOfRangeException, and no instance is stored.
                        int maxThreads = ResourceManager.GetValue<int>("PostProcessing", "AsyncMaxThreads", 4);
                        _default = new AsyncTaskManager("PostProcessing", maxThreads);
                    }
                    return _default;
                }
            }
        }

        private readonly Object _instanceLock = new Object();


        /// <summary>
        /// Polls every 10 ms until no tracked task remains. The timeout is in CpuClock.Current
        /// units, which CancelAllTask treats as seconds; zero or less waits without limit.
        /// </summary>
        public bool CompletedAllTask(double timeout = 0)
        {

            double begintime = CpuClock.Current;

            while (true)
            {
                lock (this._instanceLock)
                {
                    if (this._tasks.Count == 0)
                        break;
                }
                if (timeout > 0 && CpuClock.Current - begintime > timeout)
                {
                    Logger.WriteLineError("CompletedAllTasks timeout");
                    return false;
                }

                System.Threading.Thread.Sleep(10);
            }
            return true;

        }

        public void CancelAllTask()
        {
            //任务复位，清理
            if (!this.CompletedAllTask(3))
            {
                // Cancelling stops only tasks that have not started, because the actions receive
                // no token. Running actions continue while the list is cleared and a fresh token
                // is made for later work.
                lock (this._instanceLock)
                {
                    Logger.WriteLineError("AsyncTask not complete in 3 seconds,will forced cancellation");
                    _tokenSource.Cancel();
                    this._tasks.Clear();
                    _tokenSource = new CancellationTokenSource();
                }
            }
        }
      

        public bool QueueUserWorkItem(Action action)
        {
            // The tracked task is the continuation, so it finishes after the action and after any
            // exception has been logged; exceptions are not rethrown to callers.
            Task task = this._factory.StartNew(action, _tokenSource.Token).ContinueWith( t=>
            {
                if (t.Exception != null && t.Exception.InnerExceptions.Count > 0)
                {
                    foreach (var ex in t.Exception.InnerExceptions)
                    {
                        Logger.WriteLineError("AsyncTaskManager ，AsyncTaskManager Exception \r\n,Message: {0} \r\n,StackTrace:  {1}", ex.Message, ex.StackTrace);
                    }
                }
               
            });

            lock (this._instanceLock)
            {
                this._tasks.AddLast(task);
            }

            // Attached after the task is in the list, so even a task that has already finished
            // gets removed instead of left behind.
            task.ContinueWith(this.CompletedAnyTask);

            return true;
        }

        private void CompletedAnyTask(Task item)
        {
            lock (this._instanceLock)
            {
                this._tasks.Remove(item);
            }
        }
    }

    /// <summary>
    /// 一个限制并行度的任务处理器
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        /// <summary>
        /// Set only on threads running DoIt, so inlining is limited to this scheduler's own
        /// workers.
        /// </summary>
        [ThreadStatic]
        private static Boolean _currentThreadIsProcessingItems;

        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        private readonly Int32 _maxDegreeOfParallelism;

        /// <summary>
        /// Number of posted thread-pool work items that have not exited; never exceeds the maximum.
        /// </summary>
        private Int32 _delegatesQueuedOrRunning;
        /// <summary>
        /// Tick count of the last queue warning, or 0 when the queue was last below the warning
        /// level.
        /// </summary>
        private Int32 _lastTime;

        public LimitedConcurrencyLevelTaskScheduler(Int32 maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1)
            {
                throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
            }

            this._maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        protected sealed override void QueueTask(Task task)
        {
            lock (this._tasks)
            {
                this._tasks.AddLast(task);

                MonitorQueuedTasks(this._tasks.Count);

                // With a maximum of 4 and 4 workers already counted, a fifth task waits in the
                // queue until one of them reaches it.
                if (this._delegatesQueuedOrRunning < this._maxDegreeOfParallelism)
                {
                    ++this._delegatesQueuedOrRunning;
                    NotifyThreadPoolOfPendingWork();
                }
            }
        }

        /// <summary>
        /// Warns when the queue holds twice the maximum or more, at most once every 2000 ms while
        /// it stays that long. It resets once the queue shrinks below that level.
        /// </summary>
        private void MonitorQueuedTasks(Int32 currentTasks)
        {

            if (currentTasks >= this._maxDegreeOfParallelism * 2)
            {
                if (this._lastTime == 0 || Environment.TickCount - this._lastTime > 2000)
                {
                    Logger.WriteLineError("AsyncTaskManager.MonitorQueuedTasks. too many tasks({0}:{1}) are in queue", currentTasks, this._maxDegreeOfParallelism);
                    this._lastTime = Environment.TickCount;
                }
                else
                {
                    return;
                }

            }
            else
            {
                this._lastTime = 0;
            }
        }

        private void NotifyThreadPoolOfPendingWork()
        {
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                DoIt();
            }, null
            );
        }
        private void DoIt()
        {
            _currentThreadIsProcessingItems = true;
            try
            {
                while (true)
                {
                    Task item;
                    lock (this._tasks)
                    {
                        // The count is decremented under the same lock that QueueTask checks, so a
                        // task queued at that moment is either picked up here or posts a new
                        // worker.
                        if (this._tasks.Count == 0)
                        {
                            --this._delegatesQueuedOrRunning;
                            break;
                        }

                        item = this._tasks.First.Value;
                        this._tasks.RemoveFirst();
                    }
                    base.TryExecuteTask(item);
                }
            }
            finally
            {
                _currentThreadIsProcessingItems = false;
            }
        }

        /// <summary>
        /// Refused off this scheduler's workers. A previously queued task is removed from the queue
        /// first so it does not run again from there; TryExecuteTask returns false if it already
        /// ran.
        /// </summary>
        protected sealed override Boolean TryExecuteTaskInline(Task task, Boolean taskWasPreviouslyQueued)
        {
            if (!_currentThreadIsProcessingItems)
            {
                return false;
            }

            if (taskWasPreviouslyQueued)
            {
                this.TryDequeue(task);
            }
            return base.TryExecuteTask(task);
        }

        protected sealed override Boolean TryDequeue(Task task)
        {
            lock (this._tasks)
            {
                return this._tasks.Remove(task);
            }
        }

        public sealed override Int32 MaximumConcurrencyLevel
        {
            get
            {
                return this._maxDegreeOfParallelism;
            }
        }

        /// <summary>
        /// Returns a snapshot only when the lock is free at once; otherwise it throws
        /// NotSupportedException instead of waiting.
        /// </summary>
        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            Boolean lockTaken = false;
            try
            {
                Monitor.TryEnter(this._tasks, ref lockTaken);
                if (lockTaken)
                {
                    return this._tasks.ToArray<Task>();
                }

                throw new NotSupportedException();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this._tasks);
                }
            }
        }
    }
}
