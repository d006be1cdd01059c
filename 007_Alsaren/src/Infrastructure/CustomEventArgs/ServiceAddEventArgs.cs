/*
 * Event data carrying a Type, exposed as ServiceId and fixed at construction.
 */
using System;

namespace Alsaren.Infrastructure.CustomEventArgs
{
    public class ServiceAddEventArgs : EventArgs
    {
        public ServiceAddEventArgs(Type serviceId)
        {
            ServiceId = serviceId;
        }

        public Type ServiceId { get; private set; }
    }
}
