/*
 * Runs work items on a TaskFactory whose scheduler caps how many run at once at the level given to
 * the constructor. One shared instance, named PostProcessing, is created on first access under a
 * lock.
 */
using System;
using System.Threading.Tasks;

namespace Alsaren.Infrastructure.UtilityService
{
    public class AsyncTaskManager
    {
        static AsyncTaskManager _default;
        static readonly Object _mutex = new Object();

        LimitedConcurrencyLevelTaskScheduler _lcts;
        TaskFactory _factory;

        public AsyncTaskManager(string name, int concurrentLevel)
        {
            Name = name;
            _lcts = new LimitedConcurrencyLevelTaskScheduler(concurrentLevel);
            _factory = new TaskFactory(_lcts);
        }

        public Boolean QueueUserWorkItem(Action<Object> action, Object value)
        {
            _factory.StartNew(action, value);
            return true;
        }

        public string Name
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
                        // The cap comes from the AsyncMaxThreads setting, default 4. A value below
                        // 1 makes the scheduler constructor throw, which leaves _default null, so
                        // the next access tries again.
                        int maxThreads = ResourceManager.GetValue<int>("PostProcessing", "AsyncMaxThreads", 4);
                        _default = new AsyncTaskManager("PostProcessing", maxThreads);
                    }
                    return _default;
                }
            }
        }
    }
}
