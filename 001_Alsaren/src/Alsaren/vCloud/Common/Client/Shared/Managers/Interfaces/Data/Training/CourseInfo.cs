/*
 * Result holders for course operations. EnterClassInfo reports the outcome of entering a class;
 * its conversation id defaults to an empty string and its teacher state to NotEnter. CourseInfo
 * bundles a result with an optional chat table, course and student list, and each of these
 * defaults to null. Only Course and TeacherState can be reassigned after construction.
 */
using System.Collections.Generic;

using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public class EnterClassInfo
    {
        public string ConversationId { get; }

        public CourseResult CourseResult { get; }

        public TeacherState TeacherState { get; }

        public EnterClassInfo(
            CourseResult result,
            string conversationId = "",
            TeacherState teacherState = TeacherState.NotEnter)
        {
            CourseResult = result;
            ConversationId = conversationId;
            TeacherState = teacherState;
        }
    }

    public class CourseInfo
    {
        public CourseResult CourseResult { get; }

        public LocalCourse Course { get; set; }

        public LocalChatTable ChatTable { get; }

        public IEnumerable<Student> Students { get; }

        public TeacherState TeacherState { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="result"></param>
        /// <param name="chatTable">Could be null.</param>
        /// <param name="course">Could be null.</param>
        /// <param name="students">Could be null.</param>
        public CourseInfo(CourseResult result,
            LocalChatTable chatTable = null,
            LocalCourse course = null,
            IEnumerable<Student> students = null)
        {
            // TeacherState is not a constructor parameter, so it keeps the enum's zero value until
            // it is set.
            CourseResult = result;
            Course = course;
            ChatTable = chatTable;
            Students = students;
        }
    }
}
