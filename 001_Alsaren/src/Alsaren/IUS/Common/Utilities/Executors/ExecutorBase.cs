/*
 * Runs queued jobs one at a time on thread-pool tasks, with subclasses deciding the order in which
 * jobs are taken. Add stores a job and, when no run is active, starts DoExecute. DoExecute takes
 * one job, runs it, and schedules itself again while jobs remain, the executor is not closed and
 * the last job returned true. Close, Cancel and Dispose set _closed so the chain stops after its
 * current job, and they wait on _executingStatus for the chain's signal. The class's own methods
 * reach the container only while holding WorkersLocker.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Alsaren.IUS.Common.Utilities.Executors
{
    /// <summary>
    /// 执行器基类
    /// </summary>
    /// <typeparam name="T">工作体类</typeparam>
    public abstract class ExecutorBase<T> where T : class
    {
        public string Name { get; }

        /// <summary>
        /// TimeSpan.MinValue means no pause between jobs; any other value makes the runner wait
        /// that long before taking the next job.
        /// </summary>
        private readonly TimeSpan _executeDelayTime;
        /// <summary>
        /// Volatile because the runner task reads it outside the lock after each job.
        /// </summary>
        private volatile bool _closed;

        public int WorkerCount => GetWorkerCount();
        protected readonly object WorkersLocker = new object();

        private readonly ExecutingStatus _executingStatus = new ExecutingStatus();
        /// <summary>
        /// Nothing in this class sets this event, so WaitOne only waits out the delay.
        /// </summary>
        private readonly ManualResetEvent _delayManualResetEvent = new ManualResetEvent(false);

        protected abstract int GetWorkerCount();

        protected abstract void AddWorker(ExecuteWorker<T> worker);
        protected abstract ExecuteWorker<T> TakeWorker();
        protected abstract IEnumerable<ExecuteWorker<T>> GetWorkers();
        protected abstract void CancelWorkers();

        /// <summary>
        /// 初始化执行器
        /// </summary>
        /// <param name="name">执行器名称</param>
        protected ExecutorBase(string name)
        {
            _executeDelayTime = TimeSpan.MinValue;
            Name = name;
        }

        protected ExecutorBase(string name, TimeSpan executeDelayTime)
            : this(name)
        {
            _executeDelayTime = executeDelayTime;
        }

        /// <summary>
        /// 添加一个任务到队列
        /// </summary>
        /// <param name="executeMethod"></param>
        /// <param name="parameter"></param>
        public void Add(Func<T, bool> executeMethod, T parameter)
        {
            lock (WorkersLocker)
            {
                if (_closed)
                    return;
                var worker = new ExecuteWorker<T>(executeMethod, parameter);
                AddWorker(worker);
                // A chain that is already running will pick up the new job, so only one runner
                // exists at a time.
                if (_executingStatus.Executing) return;
                _executingStatus.Reset();
                DoExecute();
            }
        }

        /// <summary>
        /// 执行任务
        /// </summary>
        private void DoExecute()
        {
            Task.Run(() =>
            {
                ExecuteWorker<T> worker = null;
                lock (WorkersLocker)
                {
                    if (WorkerCount > 0)
                    {
                        worker = TakeWorker();
                    }
                }
                // An empty container counts as success.
                var result = worker?.Run() ?? true;//没任务返回ture
                // Signals as soon as a job ends after closing, before the runner needs the lock
                // again, so a StopExecuting or Dispose waiting for the signal can return.
                if (_closed)
                    _executingStatus.Set();
                lock (WorkersLocker)
                {
                    // A job returning false ends the chain; jobs still queued wait until the next
                    // Add starts a new one.
                    if (WorkerCount > 0 && !_closed && result == true)
                    {
                        if (_executeDelayTime != TimeSpan.MinValue)
                        {
                            // The pause happens inside WorkersLocker, so Add, Close and Cancel are
                            // blocked for the same time.
                            _delayManualResetEvent.WaitOne(_executeDelayTime);
                        }
                        DoExecute();
                    }
                    else
                    {
                        _executingStatus.Set();
                    }
                }
            });
        }

        /// <summary>
        /// 执行完队列中剩余任务后，关闭执行器
        /// </summary>
        public void Close()
        {
            // The running chain is stopped first, then the jobs still queued run synchronously on
            // the caller's thread and leave the queue.
            StopExecuting();

            lock (WorkersLocker)
            {
                foreach (var worker in GetWorkers())
                {
                    // Results are ignored, so jobs after one that returns false still run here.
                    worker?.Run();
                }
                // Empties the container, since the loop ran over a snapshot and removed nothing.
                CancelWorkers();
            }
        }

        /// <summary>
        /// 清空任务队列 并释放资源*请勿重用*
        /// </summary>
        public void Dispose(int timeoutSeconds = 10)
        {
            // Never cleared again here, so later Add calls are ignored.
            _closed = true;
            lock (WorkersLocker)
            {
                CancelWorkers();
                // Waits at most timeoutSeconds for the running chain to signal; queued jobs are
                // dropped, not run.
                _executingStatus.Wait(timeoutSeconds);
            }
        }

        /// <summary>
        /// 清空任务队列
        /// </summary>
        public void Cancel()
        {
            lock (WorkersLocker)
            {
                // With the container emptied, StopExecuting sees zero jobs, clears _closed and
                // returns at once, without waiting for a job already running.
                CancelWorkers();
            }
            StopExecuting();
        }

        /// <summary>
        /// 停止执行器
        /// </summary>
        protected void StopExecuting()
        {
            // Set before the count check so that a runner finishing a job does not schedule
            // another.
            _closed = true;
            lock (WorkersLocker)
            {
                if (WorkerCount == 0)
                {
                    _closed = false;
                    return;
                }
            }
            // Waits after leaving WorkersLocker: a runner that read closed as false just before it
            // was set still takes the lock to end its step and signal.
            _executingStatus.Wait();
            // Clearing the flag lets Add accept and start jobs again.
            _closed = false;
        }
    }
}
