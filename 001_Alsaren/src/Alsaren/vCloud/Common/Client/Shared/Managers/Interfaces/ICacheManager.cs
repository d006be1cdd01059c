/*
 * Clears the cached data held by the implementer.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface ICacheManager
    {
        void ClearCache();
    }
}
