/*
 * Read-only record of a course start: the result, the channel data and the course id, set once by
 * the constructor.
 */
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public class CourseStartedInfo
    {
        public CourseResult Result { get; }

        public ChannelData ChannelData { get; }

        public string CourseId { get; }

        public CourseStartedInfo(CourseResult result, ChannelData channelData, string courseId)
        {
            Result = result;
            ChannelData = channelData;
            CourseId = courseId;
        }
    }
}
