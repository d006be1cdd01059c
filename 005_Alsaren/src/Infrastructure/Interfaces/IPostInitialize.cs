/*
 * Marks a type that offers a separate, later initialization step through PostInitialize.
 */
namespace Alsaren.Infrastructure.Interfaces
{
    public interface IPostInitialize
    {
        void PostInitialize();
    }
}
