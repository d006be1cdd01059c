/*
 * Same shape as the not-started query, but under the FindSignedUpCoursesRequest tag: a student id
 * plus a page index and page size, written as string and integer elements. The private constructor
 * reads them back, and only Convert reaches it, after the tag check.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    internal class FindSignedUpCoursesRequest : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="studentId"></param>
        public FindSignedUpCoursesRequest(string studentId, int pageIndex, int pageSize)
            : base(TrainingTags.FindSignedUpCoursesRequest)
        {
            StudentId = studentId;
            AddMessage(TrainingTags.StudentId, new StringElement(StudentId));
            PageIndex = pageIndex;
            AddMessage(TrainingTags.PageIndex, new IntegerElement(PageIndex));
            PageSize = pageSize;
            AddMessage(TrainingTags.PageSize, new IntegerElement(PageSize));
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        private FindSignedUpCoursesRequest(Message message)
            : base(message)
        {
            // Each value is fetched with the same tag and element type that were used to write it,
            // so changing either on one side alone breaks the round trip.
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
        public static FindSignedUpCoursesRequest Convert(Message message)
        {
            if (message.Tag != TrainingTags.FindSignedUpCoursesRequest)
            {
                return null;
            }

            return new FindSignedUpCoursesRequest(message);
        }
    }
}
