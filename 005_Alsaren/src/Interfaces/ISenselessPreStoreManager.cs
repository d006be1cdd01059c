/*
 * Declares one call that waits until the pending pre-store work finishes.
 */
namespace Alsaren.Interfaces
{
    public interface ISenselessPreStoreManager
    {
        void WaitToFinishSenselessPreStore();
    }
}
