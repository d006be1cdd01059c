/*
 * Declares a registry of service objects keyed by Type. It offers typed and untyped lookup,
 * removal, listing, a registration check, and an event for additions.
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
        void UnregisterService<T>(object service);
        bool HasRegisted(Type serviceId);
    }
}
