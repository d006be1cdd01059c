/*
 * Two plain data holders without logic: a result with a success flag and two timestamp lists, and
 * a struct whose constructor sets its three short samples together.
 */
using Alsaren.DataManager.Data;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.DataTypes
{
    public class SrCardiacEventResult
    {
        public bool Success;
        public IReadableList<TimeStamp> EdTimeStamps;
        public IReadableList<TimeStamp> EsTimeStamps;
    }

    public struct TraceDataInfo
    {
       public TraceDataInfo(short ecgData, short cardicSoundData, short pulseData)
       {
            EcgData = ecgData;
            CardicSoundData = cardicSoundData;
            PulseData = pulseData;
        }

        public short EcgData;

        public short CardicSoundData;

        public short PulseData;
    }
}
