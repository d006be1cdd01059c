using System;

using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// Event data for a course channel change. It carries the new channel together with the live
    /// mode, all fixed at construction.
    /// </summary>
    public class CourseChannelChangedArgs : EventArgs
    {
        /// <summary>
        /// Course's Id.
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// Course's channel.
        /// </summary>
        public ChannelData Channel { get; }

        /// <summary>
        /// Course's live mode
        /// </summary>
        public ChannelDescription CourseLiveMode { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="courseId">Course's Id.</param>
        /// <param name="channel">Course's channel.</param>
        /// <param name="courseLiveMode">Course's live mode.</param>
        public CourseChannelChangedArgs(string courseId, ChannelData channel, ChannelDescription courseLiveMode)
        {
            CourseId = courseId;
            Channel = channel;
            CourseLiveMode = courseLiveMode;
        }
    }
}
