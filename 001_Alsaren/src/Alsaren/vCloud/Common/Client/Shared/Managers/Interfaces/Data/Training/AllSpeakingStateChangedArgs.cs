using System;
using System.Collections.Generic;

using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// Event data for a course whose students' speaking states changed. The list starts empty and
    /// is filled after construction.
    /// </summary>
    public class AllSpeakingStateChangedArgs : EventArgs
    {
        /// <summary>
        /// Id of CourseId.
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// Speaking states of the students.
        /// </summary>
        public IList<StudentSpeakingState> StudentSpeakingStates { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="courseId">Id of course.</param>
        public AllSpeakingStateChangedArgs(string courseId)
        {
            CourseId = courseId;

            StudentSpeakingStates = new List<StudentSpeakingState>();
        }
    }
}
