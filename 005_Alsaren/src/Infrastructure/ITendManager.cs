/*
 * Exposes two read-only flags for querying tend mode and demo mode.
 */
namespace Alsaren.Infrastructure
{
    public interface ITendManager
    {
        bool IsTendMode { get; }
        bool IsDemoMode { get; }
    }
}
