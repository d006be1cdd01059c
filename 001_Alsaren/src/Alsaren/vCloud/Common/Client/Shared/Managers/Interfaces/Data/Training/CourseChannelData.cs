/*
 * Read-only bundle of a course id, its main and deputy channels, and its live mode, all fixed at
 * construction.
 */
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public class CourseChannelData
    {
        public string CourseId { get; }

        public ChannelData MainChannel { get; }

        public ChannelData DeputyChannel { get; }

        public ChannelDescription CourseLiveMode { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="courseId">CourseId's Id.</param>
        /// <param name="mainChannel">CourseId's main channel.</param>
        /// <param name="deputyChannel">CourseId's deputy channel.</param>
        /// <param name="courseLiveMode">CourseId's live mode.</param>
        public CourseChannelData(string courseId, ChannelData mainChannel, ChannelData deputyChannel, ChannelDescription courseLiveMode)
        {
            // Each argument is stored exactly as passed, with no checks, so a channel is null when
            // the caller passes null.
            CourseId = courseId;
            MainChannel = mainChannel;
            DeputyChannel = deputyChannel;
            CourseLiveMode = courseLiveMode;
        }
    }
}
