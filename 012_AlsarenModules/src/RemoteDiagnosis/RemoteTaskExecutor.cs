/*
 * TimeoutableExecutor whose timeout callback throws a TimeoutException named after the action,
 * instead of running a handler.
 */
using System;
using UtilityService;

namespace Alsaren.Modules.RemoteDiagnosis
{
    internal class RemoteTaskExecutor : TimeoutableExecutor
    {
        public RemoteTaskExecutor(string actionName, Action action)
            : base(actionName, action, () =>
            {
                throw new TimeoutException(string.Format("Execute {0} timeout.", actionName));
            })
        {
        }
    }
}
