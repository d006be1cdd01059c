/*
 * Event data exposing the Type given at construction as ServiceId.
 */
using System;

namespace Alsaren.Infrastructure.CustomEventArgs {
    public class ServiceAddEventArgs : EventArgs {
        public Type ServiceId { get; private set; }

        public ServiceAddEventArgs(Type serviceId) {
            this.ServiceId = serviceId;
        }
    }
}
