/*
 * Exposes the root ApiInfo tree and runs an API by path with an argument and loop count.
 */
namespace Alsaren.RemoteMaintaince
{
    public interface IApiExecuteEngine
    {
        ApiInfo RootApiInfo { get; }

        void Execute(string path, object arg, int loops);

        void PostInitialize(object touchPanel);
    }
}
