/*
 * Answers a request to enter a class with the conversation id and name, a master id, the teacher's
 * live state, the teacher and the student list. The value constructor stores these and writes them
 * as tagged elements, with the teacher as a nested message and the students as a list of nested
 * messages. The private message constructor, reached only through Convert, reads them back by the
 * same tags.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 进入课堂请求响应消息。
    /// </summary>
    internal class EnterClassResult : DictionaryMessage
    {
        /// <summary>
        /// 对话组编号。
        /// </summary>
        public string ConversationId { get; }

        /// <summary>
        /// 对话组名称。
        /// </summary>
        public string ConversationName { get; }

        /// <summary>
        /// 主账号编号。
        /// </summary>
        public string MasterId { get; }

        /// <summary>
        /// 教师直播状态。
        /// </summary>
        public TeacherState TeacherState { get; }

        /// <summary>
        /// 学生列表。
        /// </summary>
        public IReadOnlyList<StudentMessage> Students { get; }

        /// <summary>
        /// 教师账户。
        /// </summary>
        public TeacherMessage Teacher { get; }

        /// <summary>
        /// EnterClassResult构造方法。
        /// </summary>
        /// <param name="conversationId">对话组编号。</param>
        /// <param name="conversationName">对话组名称。</param>
        /// <param name="masterId">主账号编号。</param>
        /// <param name="teacherState">教师直播状态。</param>
        /// <param name="students">学生列表。</param>
        /// <param name="teacher">教师账户。</param>
        public EnterClassResult(string conversationId, string conversationName, string masterId, TeacherState teacherState, IEnumerable<StudentMessage> students, TeacherMessage teacher)
            :base(TrainingTags.EnterClassResult)
        {
            ConversationId = conversationId;
            ConversationName = conversationName;
            MasterId = masterId;
            TeacherState = teacherState;
            Teacher = teacher;

            AddMessage(TrainingTags.ConversationId, new StringElement(ConversationId));
            AddMessage(TrainingTags.ConversationName, new StringElement(ConversationName));
            AddMessage(TrainingTags.MasterId, new StringElement(MasterId));
            AddMessage(TrainingTags.TeacherState, new IntegerElement((int)TeacherState));
            // The teacher is added as a nested message; parsing finds it with GetMessage under
            // TrainingTags.TeacherMessage.
            AddMessage(Teacher);  

            // ToList copies the caller's students, so Students and the list element both reflect
            // the sequence as it was at this call. A null students argument makes ToList throw
            // ArgumentNullException.
            Students = students.ToList();
            var element = new ListElement();
            foreach(var student in Students)
            {
                element.AddMessage(student);                
            }
            AddMessage(TrainingTags.Students, element);
        }

        private EnterClassResult(Message message)
            : base(message)
        {
            ConversationId = GetElement<StringElement>(TrainingTags.ConversationId).Value;
            ConversationName = GetElement<StringElement>(TrainingTags.ConversationName).Value;
            MasterId = GetElement<StringElement>(TrainingTags.MasterId).Value;
            // TeacherState is sent as its int value and cast back with no range check, so any
            // number read here becomes a TeacherState.
            TeacherState = (TeacherState)GetElement<IntegerElement>(TrainingTags.TeacherState).Value;
            Teacher = TeacherMessage.Convert(GetMessage(TrainingTags.TeacherMessage));

            // Each list entry goes through StudentMessage.Convert, and the results are copied into
            // a List exposed as the read-only Students.
            Students = GetElement<ListElement>(TrainingTags.Students).Value.Select(StudentMessage.Convert).ToList();
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="EnterClassResult"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="EnterClassResult"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.EnterClassResult"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static EnterClassResult Convert(Message message)
        {
            // Returns null for a null message or any tag other than TrainingTags.EnterClassResult,
            // so callers must check the result before use.
            return (message == null || message.Tag != TrainingTags.EnterClassResult ? null : new EnterClassResult(message));
        }
    }
}
