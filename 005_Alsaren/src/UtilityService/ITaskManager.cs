using System;
using System.Threading;

namespace UtilityService
{
    /// <summary>
    /// A named group of background tasks sharing one thread priority and affinity.
    /// </summary>
    public interface ITaskManager
    {
        string Name { get; }

        /// <summary>
        /// Return how many tasks are executing.
        /// </summary>
        int TaskCount { get; }

        /// <summary>
        /// Cancel all tasks
        /// </summary>
        /// <param name="isClearTask">True if clear all items in this task manager, false if just cancel all task</param>
        void CancelAllTasks(bool isClearTask = true);

        /// <summary>
        /// Start a new task
        /// </summary>
        /// <param name="taskName">Task name</param>
        /// <param name="action">Task action</param>
        /// <param name="continueWithAction">Continue action</param>
        /// <returns>Task item</returns>
        TaskProxy StartNewTaskProxy(string taskName
            , Action action
           , Action<TaskProxy> continueWithAction = null);

        /// <summary>
        /// Start a new task
        /// </summary>
        /// <param name="taskName">Task name</param>
        /// <param name="action">Task action</param>
        /// <param name="continueWithAction">Continue action</param>
        /// <param name="tag">Task tag</param>
        /// <returns>Task item</returns>
        TaskProxy StartNewTaskProxy(string taskName
            , Action<TaskProxy> action
           , Action<TaskProxy> continueWithAction = null
           , object tag = null, CancellationTokenSource cancellationTokenSource = null);


        /// <summary>
        /// Start a new task
        /// </summary>
        /// <param name="taskName">Task name</param>
        /// <param name="action">Task action</param>
        /// <param name="tag">Task tag</param>
        /// <param name="continueWithAction">Continue action</param>
        /// <returns>Task item</returns>
        TaskProxy StartNewTaskProxy(string taskName
           , Action<object> action
           , object tag
           , Action<TaskProxy> continueWithAction = null);

        /// <summary>
        /// Closing ends the manager; tasks should not be started afterwards.
        /// </summary>
        void Close();

        /// <summary>
        /// Raised when TaskCount drops to zero.
        /// </summary>
        event EventHandler Idle; // when there are no tasks
    }

    public interface ITaskManagerFactory
    {
        /// <summary>
        /// Return a task manager.
        /// </summary>
        /// <param name="managerName">The task manager name</param>
        /// <param name="priority">The task thread priority, you may refer 
        /// System.Threading.ThreadPriority to know the detail thread priority</param>
        /// <param name="affinityMask">Thread affinity mask, Less than 1 to disable</param>
        /// <returns>Return task manager.</returns>
        ITaskManager GetTaskManager(string managerName, ThreadPriority priority = ThreadPriority.Normal, UInt32 affinityMask = 0);
    }
}
