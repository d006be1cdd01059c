/*
 * Read-only flags that tell callers whether tend mode or demo mode is on.
 */
namespace Alsaren.Infrastructure.Interfaces
{
    public interface ITendManager
    {
        bool IsTendMode { get; }

        bool IsDemoMode { get;  }
    }
}
