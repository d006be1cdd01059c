/*
 * A processing unit contract that builds a processed frame for a given time, reports the input
 * frame times within a range, and refreshes its input-chain frames under a keep-new-frames
 * transaction.
 */
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.DataManager.Infrastructure.API
{
    public interface IDMProcessUnit
    {
        object CreateProcessedFrame(TimeStamp currentTime);

        TimeStamp[] GetInputFrameTimes(TimeStamp fromTime, TimeStamp toTime);

        void UpdateInputChainFrames(IKeepNewFramesTransaction transaction, TimeStamp lastTime);
    }
}
