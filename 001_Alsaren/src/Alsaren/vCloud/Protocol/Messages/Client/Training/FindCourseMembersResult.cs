/*
 * Carries a teacher's id and a list of student messages as a tagged dictionary message, in both
 * directions. The public constructor stores the values and writes them as elements under
 * TrainingTags.TeacherId and TrainingTags.Students. The private constructor reads the same two
 * tags back from a received Message. Convert is the only route to the private constructor and
 * returns null unless the message carries the FindCourseMembersResult tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    ///     教师查询课程成员返回结果
    /// </summary>
    internal class FindCourseMembersResult : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="teacherId"></param>
        /// <param name="students"></param>
        public FindCourseMembersResult(string teacherId, IEnumerable<StudentMessage> students)
            : base(TrainingTags.FindCourseMembersResult)
        {
            TeacherId = teacherId;
            AddMessage(TrainingTags.TeacherId, new StringElement(TeacherId));

            // The input is materialised once with ToList, so the loop below and the Students
            // property see the same items.
            Students = students.ToList();
            var studentsElement = new ListElement();
            foreach (var student in Students)
            {
                studentsElement.AddMessage(student);
            }
            AddMessage(TrainingTags.Students, studentsElement);
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        private FindCourseMembersResult(Message message)
            : base(message)
        {
            TeacherId = GetElement<StringElement>(TrainingTags.TeacherId).Value;
            // Each list entry is turned back into a StudentMessage by StudentMessage.Convert,
            // mirroring the AddMessage call that wrote it.
            Students = GetElement<ListElement>(TrainingTags.Students).Value.Select(StudentMessage.Convert).ToList();
        }

        public string TeacherId { get; }

        public IReadOnlyList<StudentMessage> Students { get; }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static FindCourseMembersResult Convert(Message message)
        {
            if (message.Tag != TrainingTags.FindCourseMembersResult)
            {
                return null;
            }

            return new FindCourseMembersResult(message);
        }
    }
}
