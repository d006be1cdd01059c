/*
 * Declares a single callback for when system startup has completed.
 */
namespace Alsaren.Infrastructure.Interfaces
{
    public interface ISystemStartupHandler
    {
        void HandleStartupCompleted();
    }
}
