/*
 * Registry of services keyed by Type: RegisterService stores an object under a type, ServiceAdded
 * is the event for additions, and lookups go through GetService, TryGetService or GetServices.
 */
using System;
using Alsaren.Infrastructure.CustomEventArgs;

namespace Alsaren.Infrastructure.Services
{
    public interface IServiceManager
    {
        event EventHandler<ServiceAddEventArgs> ServiceAdded;
        TService GetService<TService>() where TService : class;
        void RegisterService(Type serviceId, object service);
        object TryGetService(Type serviceId);
        object[] GetServices();
    }
}
