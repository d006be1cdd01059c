/*
 * Pairs a TaskProxy with the Action to run on it, both fixed at construction so they travel
 * together.
 */
namespace UtilityService
{
    using System;
    using Alsaren.Infrastructure;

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
