using System.Collections.Generic;
using System.Threading;

namespace UtilityService
{
    /// <summary>
    /// Hands out task managers by name: the first request makes one, later requests get the same
    /// one until it is closed.
    /// </summary>
    public class TaskManagerFactory : ITaskManagerFactory
    {
        private readonly Dictionary<string, TaskManager> _managers = new Dictionary<string, TaskManager>();

        public static TaskManagerFactory Instance { get; } = new TaskManagerFactory();

        public ITaskManager GetTaskManager(string managerName, ThreadPriority priority = ThreadPriority.Normal, uint affinityMask = 0)
        {
            lock (_managers)
            {
                TaskManager manager;
                if (!_managers.TryGetValue(managerName, out manager))
                {
                    manager = new TaskManager(managerName, priority, affinityMask);
                    _managers.Add(managerName, manager);
                }
                return manager;
            }
        }

        /// <summary>
        /// Closes and forgets the named manager; cancelTasks cancels its queued tasks first.
        /// </summary>
        public void CloseTaskManager(string managerName, bool cancelTasks)
        {
            TaskManager manager;
            lock (_managers)
            {
                if (!_managers.TryGetValue(managerName, out manager))
                {
                    return;
                }
                _managers.Remove(managerName);
            }
            if (cancelTasks)
            {
                manager.CancelAllTasks();
            }
            manager.Close();
        }
    }
}
