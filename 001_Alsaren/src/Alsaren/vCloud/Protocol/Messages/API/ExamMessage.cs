/*
 * Wraps one exam's identifier and date as a tagged dictionary message, built from values for
 * sending or rebuilt from a received Message; Convert accepts only messages tagged ExamData, and
 * FindExamDatasResult uses it on each item of its exam list.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class ExamMessage : DictionaryMessage
    {
        public string ExamId { get; }

        public DateTime ExamDate { get; }

        public ExamMessage(string examId, DateTime examDate) : base(APITags.ExamData)
        {
            ExamId = examId;
            AddMessage(APITags.ExamId, new StringElement(examId));

            ExamDate = examDate;
            AddMessage(APITags.ExamDate, new DateTimeElement(examDate));

        }

        /// <summary>
        /// Reads both values back from the elements the public constructor adds, so the two
        /// constructors must use the same tags.
        /// </summary>
        ExamMessage(Message message) : base(message)
        {
            ExamId = GetElement<StringElement>(APITags.ExamId).Value;
            ExamDate = GetElement<DateTimeElement>(APITags.ExamDate).Value;
        }

        public static ExamMessage Convert(Message message)
        {
            if (message.Tag != APITags.ExamData)
                return null;
            return new ExamMessage(message);
        }
    }
}
