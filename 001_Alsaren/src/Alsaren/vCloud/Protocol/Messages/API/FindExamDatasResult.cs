/*
 * Reply listing exams: the sending side registers an empty ListElement under APITags.ExamDatas and
 * fills it with ExamMessage items through Add, while the receiving side reuses the list found in
 * the converted message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class FindExamDatasResult : DictionaryMessage
    {
        private readonly ListElement _examDatas;

        /// <summary>
        /// Items go through ExamMessage.Convert on every read, which yields null for any item not
        /// tagged ExamData, so the returned list can hold nulls.
        /// </summary>
        public IList<ExamMessage> ExamDataMessages => _examDatas.Value.Select(ExamMessage.Convert).ToList();

        public FindExamDatasResult() : base(APITags.FindExamDatasResult)
        {
            _examDatas = new ListElement();
            AddMessage(APITags.ExamDatas, _examDatas);
        }

        private FindExamDatasResult(Message message) : base(message)
        {
            _examDatas = GetElement<ListElement>(APITags.ExamDatas);
        }

        public void Add(ExamMessage examDataMessage)
        {
            _examDatas.AddMessage(examDataMessage);
        }

        public static FindExamDatasResult Convert(Message message)
        {
            if (message.Tag != APITags.FindExamDatasResult)
                return null;
            return new FindExamDatasResult(message);
        }
    }
}
