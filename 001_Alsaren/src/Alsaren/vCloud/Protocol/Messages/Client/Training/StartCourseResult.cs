/*
 * Answers a start-course request with the course id plus three further strings, Id, UpLoadUrl and
 * DownLoadUrl, under the StartCourseResult tag. The public constructor writes all four as string
 * elements. The private constructor reads them back, and Convert reaches it only after the tag
 * check. The properties have setters, but the elements are written only in the constructor, from
 * its arguments.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    internal class StartCourseResult : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="id"></param>
        /// <param name="upLoadUrl"></param>
        /// <param name="downLoadUrl"></param>
        public StartCourseResult(string courseId, string id = "", string upLoadUrl = "", string downLoadUrl = "")
            : base(TrainingTags.StartCourseResult)
        {
            // Omitted optional arguments default to empty strings, so all four elements are always
            // added and the decoder can read each one.
            CourseId = courseId;
            Id = id;
            UpLoadUrl = upLoadUrl;
            DownLoadUrl = downLoadUrl;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.Id, new StringElement(Id));
            AddMessage(TrainingTags.UpLoadUrl, new StringElement(UpLoadUrl));
            AddMessage(TrainingTags.DownLoadUrl, new StringElement(DownLoadUrl));
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        private StartCourseResult(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            Id = GetElement<StringElement>(TrainingTags.Id).Value;
            UpLoadUrl = GetElement<StringElement>(TrainingTags.UpLoadUrl).Value;
            DownLoadUrl = GetElement<StringElement>(TrainingTags.DownLoadUrl).Value;
        }

        public string CourseId { get; set; }
        public string Id { get; set; }
        public string UpLoadUrl { get; set; }
        public string DownLoadUrl { get; set; }

        public static StartCourseResult Convert(Message message)
        {
            if (message.Tag != TrainingTags.StartCourseResult)
            {
                return null;
            }
         
                return new StartCourseResult(message);
        }
    }
}
