namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    using System;
    using Alsaren.vCloud.Protocol.Infrastructures;

    /// <summary>
    /// Speaking state changed event argument.
    /// </summary>
    public class SpeakingStateChangedArgs : EventArgs
    {
        /// <summary>
        /// Gets course id.
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// Gets student id.
        /// </summary>
        public string StudentId { get; }

        /// <summary>
        /// Gets student state.
        /// </summary>
        public StudentState StudentState { get; }

        /// <inheritdoc/>
        public SpeakingStateChangedArgs(string courseId, string studentId, StudentState state)
        {
            // Values are stored as given, with no null or empty checks. The state type comes from
            // the protocol layer, so a handler sees the same state value the protocol uses for
            // this student in this course.
            this.CourseId = courseId;
            this.StudentId = studentId;
            this.StudentState = state;
        }
    }
}
