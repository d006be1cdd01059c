using System;

using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// Event data holding a course id and the state the course moved to, fixed at construction.
    /// </summary>
    public class CourseStateChangedArgs : EventArgs
    {
        public string CourseId { get; }

        public CourseState CourseState { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="courseId">Id of the Course changed.</param>
        /// <param name="courseState">New state of the course.</param>
        public CourseStateChangedArgs(string courseId, CourseState courseState)
        {
            CourseId = courseId;
            CourseState = courseState;
        }
    }
}
