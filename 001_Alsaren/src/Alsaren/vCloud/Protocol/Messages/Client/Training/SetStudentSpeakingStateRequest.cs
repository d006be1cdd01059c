/*
 * Encodes a teacher's change to students' speaking state in a course under the
 * SetStudentSpeakingStateRequest tag. It carries the course id, the operator's id, the target
 * state, an all-students flag and a list of student ids. The first constructor stores the five
 * values and writes them as elements. The second constructor is public, does no tag check and
 * reads the values back. Convert checks the tag before decoding and returns null on a mismatch.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 教师禁言学生
    /// </summary>
    internal class SetStudentSpeakingStateRequest : DictionaryMessage
    {
        /// <summary>
        /// 构造，教师发起禁言请求
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="operatorId"></param>
        /// <param name="studentIds"></param>
        /// <param name="studentState"></param>
        public SetStudentSpeakingStateRequest(string courseId, string operatorId, IEnumerable<string> studentIds,
            StudentState studentState, bool isAllNospeaking)
            : base(TrainingTags.SetStudentSpeakingStateRequest)
        {
            CourseId = courseId;
            OperatorId = operatorId;
            // All five properties are assigned before any element is added, and each element below
            // is built from its property rather than from the argument.
            StudentState = studentState;
            StudentIds = studentIds;
            IsAllNoSpeaking = isAllNospeaking;

            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.OperatorId, new StringElement(OperatorId));
            // The state travels as its integer value and is cast back to StudentState on decoding,
            // with no check that the number is a defined member.
            AddMessage(TrainingTags.StudentState, new IntegerElement((int) StudentState));
            AddMessage(TrainingTags.IsAllNoSpeaking, new BoolElement(IsAllNoSpeaking));

            var studentIdsElement = new ListElement();
            // Each id becomes its own string element under the StudentId tag inside the list; an
            // empty sequence still adds an empty StudentIds list element.
            foreach (var id in StudentIds)
            {
                studentIdsElement.AddMessage(TrainingTags.StudentId, new StringElement(id));
            }
            AddMessage(TrainingTags.StudentIds, studentIdsElement);
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="message"></param>
        public SetStudentSpeakingStateRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            OperatorId = GetElement<StringElement>(TrainingTags.OperatorId).Value;
            StudentState = (StudentState) GetElement<IntegerElement>(TrainingTags.StudentState).Value;
            IsAllNoSpeaking = GetElement<BoolElement>(TrainingTags.IsAllNoSpeaking).Value;
            // Decoding casts each entry's Element to StringElement and collects the ids into an
            // array.
            StudentIds = GetElement<ListElement>(TrainingTags.StudentIds).Value.Select(x => ((StringElement) x.Element).Value).ToArray();
        }

        /// <summary>
        /// 课程ID
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 操作者Id
        /// </summary>
        public string OperatorId { get; }

        /// <summary>
        /// 被操作的学生Id集合
        /// </summary>
        public IEnumerable<string> StudentIds { get; }

        /// <summary>
        /// 学生状态
        /// </summary>
        public StudentState StudentState { get; }

        public bool IsAllNoSpeaking { get; }

        /// <summary>
        /// 报文转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static SetStudentSpeakingStateRequest Convert(Message message)
        {
            if (message.Tag != TrainingTags.SetStudentSpeakingStateRequest)
            {
                return null;
            }

            return new SetStudentSpeakingStateRequest(message);
        }
    }
}
