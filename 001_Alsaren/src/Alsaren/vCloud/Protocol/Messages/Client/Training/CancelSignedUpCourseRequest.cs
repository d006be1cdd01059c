using Alsaren.IUS.Common.Transfer;
using System;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 请求取消已经报名的培训
    /// </summary>
    internal class CancelSignedUpCourseRequest : DictionaryMessage
    {
        /// <summary>
        /// 需要取消的培训课程的Id
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 执行此操作的人员Id
        /// </summary>
        public string StudentId { get; }

        /// <summary>
        /// 创建一个新的实例 <see cref="CancelSignedUpCourseRequest"/>
        /// </summary>
        /// <param name="courseId">需要取消的培训课程的Id</param>
        /// <param name="studentId">执行此操作的人员Id</param>
        public CancelSignedUpCourseRequest(string courseId, string studentId)
            : base(TrainingTags.CancelSignedUpCourseRequest)
        {
            // Both ids go on the wire as strings and both are required when reading back.
            CourseId = courseId;
            StudentId = studentId;
            AddMessage(TrainingTags.CourseId, new StringElement(courseId));
            AddMessage(TrainingTags.StudentId, new StringElement(studentId));
        }

        /// <summary>
        /// 通过消息，创建一个新的实例 <see cref="CancelSignedUpCourseRequest"/>
        /// </summary>
        /// <param name="message"></param>
        public CancelSignedUpCourseRequest(Message message) : base(message)
        {
            // Reads both tags with no presence check.
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            StudentId = GetElement<StringElement>(TrainingTags.StudentId).Value;
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <seealso cref="CancelSignedUpCourseRequest"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public new static CancelSignedUpCourseRequest Convert(Message message)
        {
            // Null for any other tag.
            if (message.Tag != TrainingTags.CancelSignedUpCourseRequest) return null;
            return new CancelSignedUpCourseRequest(message);
        }
    }
}
