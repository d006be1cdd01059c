/*
 * Asks to start a course, carrying the course id, the teacher id and a ChannelDescription value
 * under the StartCourseRequest tag. The public constructor writes the three elements. The private
 * constructor reads them back and is reached only through Convert after the tag check. The
 * ChannelDescription value is held in the CourseLiveMode property but written under the
 * ChannelDescription tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{

    /// <summary>
    ///     开课
    /// </summary>
    internal class StartCourseRequest : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="teacherId"></param>
        public StartCourseRequest(string courseId, string teacherId, ChannelDescription courseLiveMode)
            : base(TrainingTags.StartCourseRequest)
        {
            CourseId = courseId;
            TeacherId = teacherId;
            CourseLiveMode = courseLiveMode;

            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.TeacherId, new StringElement(TeacherId));
            // The enum travels as its integer value, so an underlying value of 1 is written as
            // IntegerElement(1) and decodes to (ChannelDescription)1.
            AddMessage(TrainingTags.ChannelDescription, new IntegerElement((int)CourseLiveMode));
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        private StartCourseRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            TeacherId = GetElement<StringElement>(TrainingTags.TeacherId).Value;
            CourseLiveMode =(ChannelDescription)( GetElement<IntegerElement>(TrainingTags.ChannelDescription).Value);
        }

        public string CourseId { get; }
        public string TeacherId { get; }
        public ChannelDescription CourseLiveMode { get; }
        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static StartCourseRequest Convert(Message message)
        {
            if (message.Tag != TrainingTags.StartCourseRequest)
            {
                return null;
            }

            return new StartCourseRequest(message);
        }
    }
}
