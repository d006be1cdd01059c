/*
 * Builds and parses a notification that carries a course id and a list of per-student speaking
 * states. The sender creates it with the course id and then calls AddStudentSpeakingStateMessage
 * once for each student, which appends to the same list element the constructor registered. The
 * receiver goes through Convert, which checks the tag and then reads the course id and the list
 * back from the message's elements. SundentSpeakingStates converts the list again on every read
 * and drops any entry whose conversion gives null.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 全体不发言
    /// </summary>
    internal class AllIsNoSpeakingNotification : DictionaryMessage
    {
        /// <summary>
        /// 课程Id
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 成功处理之后的学员集合
        /// </summary>
        public IEnumerable<StudnetSpeakingStateMessage> SundentSpeakingStates =>
          _sundentSpeakingStates.Value.Select(StudnetSpeakingStateMessage.Convert).Where(c => c != null).ToList();

        /// <summary>
        /// 成功处理之后的学员集合
        /// </summary>
        private readonly ListElement _sundentSpeakingStates = new ListElement();

        /// <summary>
        /// 创建一个新的实例 <see cref="AllIsNoSpeakingNotification"/>
        /// </summary>
        /// <param name="courseId">课程的Id</param>
        public AllIsNoSpeakingNotification(string courseId) : base(TrainingTags.AllIsNoSpeakingNotification)
        {
            CourseId = courseId;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            // The list is registered while it is still empty; AddStudentSpeakingStateMessage
            // appends to this same field instance afterwards.
            AddMessage(TrainingTags.StudnetSpeakingStateMessageList, _sundentSpeakingStates);
        }

        /// <summary>
        /// 添加学员的发言状态
        /// </summary>
        public void AddStudentSpeakingStateMessage(string studentId, StudentState studentState)
        {
            // Each call appends one entry. Nothing here checks for duplicates, so two calls with
            // the same studentId produce two entries.
            var studnetSpeakingStateMessage = new StudnetSpeakingStateMessage(studentId, studentState);
            _sundentSpeakingStates.AddMessage(studnetSpeakingStateMessage);
        }

        /// <summary>
        /// 通过传递的消息，创建一个实例 <see cref="AllIsNoSpeakingNotification"/>
        /// </summary>
        /// <param name="message"></param>
        private AllIsNoSpeakingNotification(Message message) : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            // On the parse path this assignment replaces the field initializer's empty list with
            // the list read from the message, so SundentSpeakingStates shows the received entries.
            // A readonly field may be reassigned inside a constructor.
            _sundentSpeakingStates = GetElement<ListElement>(TrainingTags.StudnetSpeakingStateMessageList);
        }

        /// <summary>
        /// 从传递的消息中，转换一个新的实例<see cref="AllIsNoSpeakingNotification"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static new AllIsNoSpeakingNotification Convert(Message message)
        {
            // Any other tag yields null rather than an exception, so callers must check the result
            // for null.
            if (message.Tag != TrainingTags.AllIsNoSpeakingNotification) return null;
            return new AllIsNoSpeakingNotification(message);
        }
    }
}
