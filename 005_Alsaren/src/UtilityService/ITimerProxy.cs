/*
 * Declares a contract to start a timer with an int interval, and to stop it.
 */
namespace UtilityService
{
    public interface ITimerProxy
    {
        void StartTimer(int interval);

        void StopTimer();
    }
}
