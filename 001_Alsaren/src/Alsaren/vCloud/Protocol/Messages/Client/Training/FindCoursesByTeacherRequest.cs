/*
 * Encodes a teacher's paged course query (teacher id, page index, page size, keyword and a set of
 * course filters) as a tagged dictionary message, and decodes it again. The first constructor
 * writes five elements and the second reads them back by the same tags. The second constructor is
 * public and does not check the tag itself. Convert checks for the FindCoursesByTeacherRequest tag
 * before calling it and returns null otherwise. Filters travel as integers inside a list element,
 * so the enum's numeric values are what is sent.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    ///     教师查询课程列表请求
    /// </summary>
    internal class FindCoursesByTeacherRequest : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="teacherId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="keyWord"></param>
        /// <param name="courseFilters"></param>
        public FindCoursesByTeacherRequest(string teacherId, int pageIndex, int pageSize, string keyWord, IEnumerable<CourseFilter> courseFilters)
            : base(TrainingTags.FindCoursesByTeacherRequest)
        {
            TeacherId = teacherId;
            AddMessage(TrainingTags.TeacherId, new StringElement(TeacherId));
            PageIndex = pageIndex;
            AddMessage(TrainingTags.PageIndex, new IntegerElement(PageIndex));
            PageSize = pageSize;
            AddMessage(TrainingTags.PageSize, new IntegerElement(PageSize));
            KeyWord = keyWord;
            AddMessage(TrainingTags.KeyWord, new StringElement(KeyWord));
            // The property keeps its own list of the filters; the loop below enumerates the
            // courseFilters argument to fill the list element.
            CourseFilters = new List<CourseFilter>(courseFilters);
            var listElement = new ListElement();
            foreach (var filter in courseFilters)
            {
                // Each filter is written as its integer value under the CourseFilter tag; for
                // example, a filter whose underlying value is 2 becomes IntegerElement(2).
                listElement.AddMessage(TrainingTags.CourseFilter, new IntegerElement((int) filter));
            }
            AddMessage(TrainingTags.CourseFilters, listElement);
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        public FindCoursesByTeacherRequest(Message message)
            : base(message)
        {
            TeacherId = GetElement<StringElement>(TrainingTags.TeacherId).Value;
            PageIndex = GetElement<IntegerElement>(TrainingTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(TrainingTags.PageSize).Value;
            KeyWord = GetElement<StringElement>(TrainingTags.KeyWord).Value;
            // Reverses the encoding: each entry's Element is cast to IntegerElement and its Value
            // is cast back to CourseFilter, so 2 returns as (CourseFilter)2. The enum cast does
            // not check that the value is a defined member.
            CourseFilters = new List<CourseFilter>(GetElement<ListElement>(TrainingTags.CourseFilters).Value.Select(v => (CourseFilter)((IntegerElement)v.Element).Value));
        }

        public string TeacherId { get; }
   
        public int PageIndex { get; }
  
        public int PageSize { get; }
  
        public string KeyWord { get; }
        public IReadOnlyList<CourseFilter> CourseFilters { get; }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static FindCoursesByTeacherRequest Convert(Message message)
        {
            if (message.Tag != TrainingTags.FindCoursesByTeacherRequest)
            {
                return null;
            }

            return new FindCoursesByTeacherRequest(message);
        }
    }
}
