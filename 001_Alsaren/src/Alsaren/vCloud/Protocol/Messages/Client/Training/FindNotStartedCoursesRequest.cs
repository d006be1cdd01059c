/*
 * Wraps a student id with a page index and page size in a message tagged
 * FindNotStartedCoursesRequest, and rebuilds those three values from a received message. The
 * public constructor writes the elements under StudentId, PageIndex and PageSize. The private
 * constructor reads the same tags back, and Convert is its only caller, returning null for any
 * other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    ///     查询未开课的课程列表请求
    /// </summary>
    internal class FindNotStartedCoursesRequest : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="studentId"></param>
        public FindNotStartedCoursesRequest(string studentId, int pageIndex, int pageSize)
            : base(TrainingTags.FindNotStartedCoursesRequest)
        {
            StudentId = studentId;
            AddMessage(TrainingTags.StudentId, new StringElement(StudentId));
            PageIndex = pageIndex;
            // Paging values are passed through unchanged; no range is checked here, so zero or
            // negative values are encoded as given.
            AddMessage(TrainingTags.PageIndex, new IntegerElement(PageIndex));
            PageSize = pageSize;
            AddMessage(TrainingTags.PageSize, new IntegerElement(PageSize));
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        private FindNotStartedCoursesRequest(Message message)
            : base(message)
        {
            StudentId = GetElement<StringElement>(TrainingTags.StudentId).Value;
            PageIndex = GetElement<IntegerElement>(TrainingTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(TrainingTags.PageSize).Value;
        }

        public string StudentId { get; }

        public int PageIndex { get; }
        public int PageSize { get; }


        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static FindNotStartedCoursesRequest Convert(Message message)
        {
            // A null result means the tag did not match, and the message's elements are not read
            // in that case.
            if (message.Tag != TrainingTags.FindNotStartedCoursesRequest)
            {
                return null;
            }

            return new FindNotStartedCoursesRequest(message);
        }
    }
}
