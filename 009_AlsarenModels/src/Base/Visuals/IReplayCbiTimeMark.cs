/*
 * Replay CBI time mark, activated with two start times and a last-frame flag and later
 * deactivated. Two getters return those same three values through out parameters, one for record
 * storage and one for one-click storage.
 */
namespace Alsaren.Models.Base.Visuals
{
    public interface IReplayCbiTimeMark : ICbiTimeMark
    {
        void Activate(double timerStartTime, double timer2StartTime, bool isLastFrameStartTime);

        void Deactivate();

        void GetStartTimeWhenRecordStorage(out double timerStartTime, out double timer2StartTime, out bool isLastFrameStartTime);

        void GetStartTimeWhenOneClickStorage(out double timerStartTime, out double timer2StartTime, out bool isLastFrameStartTime);
    }
}
