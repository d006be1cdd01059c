/*
 * Immutable pair of a TaskProxy and the action to run with it, fixed at construction.
 */
using System;

namespace UtilityService
{
    internal class TaskProxyContext
    {
        public TaskProxyContext(TaskProxy proxy, Action<TaskProxy> action)
        {
            Proxy = proxy;
            Action = action;
        }

        public TaskProxy Proxy { get; private set; }

        public Action<TaskProxy> Action { get; private set; }
    }
}
