/*
 * Declares a service that starts named actions as TaskProxy handles, with an optional continuation
 * and tag, reports a task count, and cancels all tasks or closes.
 */
using System;

namespace UtilityService
{
    public interface ITaskManager
    {
        int TaskCount { get; }
        void CancelAllTasks();
        TaskProxy StartNewTaskProxy(string taskName, Action action, Action<TaskProxy> continueWithAction = null);
        TaskProxy StartNewTaskProxy(string taskName, Action<TaskProxy> action, Action<TaskProxy> continueWithAction = null, object tag = null);
        TaskProxy StartNewTaskProxy(string taskName, Action<object> action, object tag, Action<TaskProxy> continueWithAction = null);
        void Close();
    }
}
