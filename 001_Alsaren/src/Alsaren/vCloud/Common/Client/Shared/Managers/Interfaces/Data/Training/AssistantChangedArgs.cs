using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// Event data telling whether a student in a course became an assistant or stopped being one.
    /// </summary>
    public class AssistantChangedArgs : EventArgs
    {
        public string CourseId { get; }

        public string StudentId { get; }

        public bool IsAssistant { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="courseId">The id of cours.</param>
        /// <param name="studentId">The id of student.</param>
        /// <param name="isAssistant">Is or not an asstant.</param>
        public AssistantChangedArgs(string courseId, string studentId, bool isAssistant)
        {
            CourseId = courseId;
            StudentId = studentId;
            IsAssistant = isAssistant;
        }
    }
}
