/*
 * Holds a list of course messages in a message tagged GetCoursesSuccess, stored as one list
 * element under Courses. Both constructors fill Courses by passing each list entry through
 * CourseMessage.Convert, so a locally built message and a decoded one expose values obtained the
 * same way. Convert checks the tag and returns null otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    ///     查询课程列表返回结果
    /// </summary>
    internal class GetCoursesSuccess : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="courses"></param>
        public GetCoursesSuccess(IEnumerable<CourseMessage> courses)
            : base(TrainingTags.GetCoursesSuccess)
        {
            var listElement = new ListElement();
            foreach (var course in courses)
            {
                listElement.AddMessage(course);
            }
            // Courses comes from the entries of the list element just built rather than from the
            // input sequence, which the loop above enumerates once.
            Courses = new List<CourseMessage>(listElement.Value.ToList().Select(CourseMessage.Convert));
            AddMessage(TrainingTags.Courses, listElement);
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        public GetCoursesSuccess(Message message)
            : base(message)
        {
            Courses = new List<CourseMessage>(GetElement<ListElement>(TrainingTags.Courses).Value.ToList().Select(CourseMessage.Convert));
        }

        public IReadOnlyList<CourseMessage> Courses { get; }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static GetCoursesSuccess Convert(Message message)
        {
            if (message.Tag == TrainingTags.GetCoursesSuccess)
            {
                return new GetCoursesSuccess(message);
            }
            return null;
        }
    }
}
