/*
 * Runs named actions as tasks on its own MyTaskScheduler and tracks them until they finish. Each
 * start wraps the action in a TaskProxy, records it in _tasks and schedules it with the proxy's
 * cancellation token; a continuation on the same scheduler logs a fault, drops the proxy, runs the
 * caller's follow-up and raises Idle once no proxy is left. Every read or change of _tasks takes a
 * lock on the list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.Infrastructure;

namespace UtilityService
{
    /// <summary>
    /// Runs its tasks one after another on a thread of its own (MyTaskScheduler), at the priority
    /// and processor affinity it was made with. Each task's continuation runs on that thread too,
    /// after the task; Idle is raised when the last one is done.
    /// </summary>
    public class TaskManager : ITaskManager
    {
        private readonly MyTaskScheduler _scheduler;
        private readonly TaskFactory _factory;
        private readonly List<TaskProxy> _tasks = new List<TaskProxy>();
        private ThreadAffinityMaskSetter _affinity;

        public TaskManager(string name, ThreadPriority priority = ThreadPriority.Normal, uint affinityMask = 0)
        {
            Name = name;
            _scheduler = new MyTaskScheduler(name, priority);
            _factory = new TaskFactory(_scheduler);
            // A mask of 0 leaves affinity alone; otherwise the setter is made inside a task on
            // _scheduler rather than on the constructing thread, and _affinity is assigned only
            // when that task runs.
            if (affinityMask > 0)
            {
                _factory.StartNew(() => _affinity = new ThreadAffinityMaskSetter(affinityMask));
            }
        }

        public string Name { get; private set; }

        public int TaskCount
        {
            get
            {
                lock (_tasks)
                {
                    return _tasks.Count;
                }
            }
        }

        public event EventHandler Idle;

        public void CancelAllTasks(bool isClearTask = true)
        {
            lock (_tasks)
            {
                foreach (var proxy in _tasks)
                {
                    proxy.Cancel();
                }
                // With isClearTask true the proxies leave the list at once, so TaskCount reads 0;
                // their continuations still run later, find the list empty and each raise Idle.
                if (isClearTask)
                {
                    _tasks.Clear();
                }
            }
        }

        public TaskProxy StartNewTaskProxy(string taskName, Action action, Action<TaskProxy> continueWithAction = null)
        {
            return StartNewTaskProxy(taskName, proxy => action(), continueWithAction);
        }

        public TaskProxy StartNewTaskProxy(string taskName, Action<object> action, object tag, Action<TaskProxy> continueWithAction = null)
        {
            return StartNewTaskProxy(taskName, proxy => action(proxy.Tag), continueWithAction, tag);
        }

        public TaskProxy StartNewTaskProxy(string taskName, Action<TaskProxy> action, Action<TaskProxy> continueWithAction = null,
            object tag = null, CancellationTokenSource cancellationTokenSource = null)
        {
            var proxy = new TaskProxy(taskName, tag, cancellationTokenSource);
            lock (_tasks)
            {
                _tasks.Add(proxy);
                // Added and started under the lock that CancelAllTasks takes, so a cancel-all
                // never sees this proxy before its Task is set.
                proxy.Task = _factory.StartNew(Run, new TaskProxyContext(proxy, action), proxy.CancellTokenSource.Token);
            }
            // ContinueWith without options runs after success, fault or cancellation, including a
            // task cancelled before Run began, so in each of these cases the proxy is removed and
            // continueWithAction is called.
            proxy.Task.ContinueWith(task => OnTaskFinished(proxy, continueWithAction), _scheduler);
            return proxy;
        }

        private static void Run(object state)
        {
            var context = (TaskProxyContext)state;
            context.Action(context.Proxy);
        }

        private void OnTaskFinished(TaskProxy proxy, Action<TaskProxy> continueWithAction)
        {
            if (proxy.IsFaulted)
            {
                Logger.WriteLineError("TaskManager {0}: task {1} failed. ex:{2}", Name, proxy.Name, proxy.Task.Exception);
            }
            bool idle;
            lock (_tasks)
            {
                _tasks.Remove(proxy);
                idle = _tasks.Count == 0;
            }
            try
            {
                // Runs outside the lock, so it and the Idle handlers may start new tasks; the
                // finally raises Idle even when continueWithAction throws.
                continueWithAction?.Invoke(proxy);
            }
            finally
            {
                if (idle)
                {
                    Idle?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Lets the queued tasks finish, then ends the manager's thread.
        /// </summary>
        public virtual void Close()
        {
            if (_affinity != null)
            {
                // Queued before the scheduler is disposed, so the setter's Close runs as a task on
                // it.
                _factory.StartNew(_affinity.Close);
            }
            _scheduler.Dispose();
        }
    }
}
