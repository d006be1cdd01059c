/*
 * Read-only command value, covariant in T, so a command of a derived type converts to one of its
 * base type.
 */
namespace Alsaren.Models.Base.ImageStorage
{
    public interface IStoreCommand<out T>
    {
        T Value { get; }
    }
}
