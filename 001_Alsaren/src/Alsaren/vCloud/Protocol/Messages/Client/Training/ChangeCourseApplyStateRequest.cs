/*
 * Carries a request to set a course's enrolment state, given as a course id plus an ApplyState
 * value. The enum travels as an integer: the public constructor casts it to int for the wire, and
 * the message constructor casts the integer back. Convert accepts only messages tagged
 * ChangeCourseApplyStateRequest and returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 修改课程的报名状态
    /// </summary>
    internal class ChangeCourseApplyStateRequest : DictionaryMessage
    {
        /// <summary>
        /// 修改课程报名状态的课程的Id
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 想要设置的课程报名状态
        /// </summary>
        public ApplyState ApplyState { get; }

        /// <summary>
        /// 创建一个新的实例 <see cref="ChangeCourseApplyStateRequest"/>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="applyState"></param>
        public ChangeCourseApplyStateRequest(string courseId, ApplyState applyState)
            : base(TrainingTags.ChangeCourseApplyStateRequest)
        {
            CourseId = courseId;
            ApplyState = applyState;
            AddMessage(TrainingTags.CourseId, new StringElement(courseId));
            // The enum goes out as its underlying integer, so a member whose value is 2 is sent as
            // 2. Renumbering ApplyState members would change what older peers read.
            AddMessage(TrainingTags.ApplyState, new IntegerElement((int)ApplyState));
        }

        /// <summary>
        /// 通过消息，创建一个新的实例<see cref="ChangeCourseApplyStateRequest"/>
        /// </summary>
        /// <param name="message"></param>
        public ChangeCourseApplyStateRequest(Message message) : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            // C# allows casting any int to an enum, so a number that matches no ApplyState member
            // passes through here without a check.
            ApplyState = (ApplyState)GetElement<IntegerElement>(TrainingTags.ApplyState).Value;
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <seealso cref="ChangeCourseApplyStateRequest"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public new static ChangeCourseApplyStateRequest Convert(Message message)
        {
            // A mismatched tag returns null; callers must handle that case.
            if (message.Tag != TrainingTags.ChangeCourseApplyStateRequest) return null;
            return new ChangeCourseApplyStateRequest(message);
        }
    }
}
