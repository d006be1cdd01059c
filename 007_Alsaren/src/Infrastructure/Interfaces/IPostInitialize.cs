/*
 * Marks objects with a parameterless PostInitialize step that a caller invokes.
 */
namespace Alsaren.Infrastructure.Interfaces
{
    public interface IPostInitialize
    {
        void PostInitialize();
    }
}
