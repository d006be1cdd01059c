/*
 * Reply listing exam images: the sending side creates an empty ListElement, registers it in the
 * message under APITags.ExamDataImages and then appends ExamImageMessage items through Add, while
 * the receiving side picks up the same list through Convert.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class FindExamDataImagesResult : DictionaryMessage
    {
        private readonly ListElement _examDatas;

        /// <summary>
        /// Each read runs ExamImageMessage.Convert over every list item and returns a new list, so
        /// adding to or removing from the returned list does not change the message.
        /// </summary>
        public IList<ExamImageMessage> ExamImageMessages => _examDatas.Value.Select(ExamImageMessage.Convert).ToList();

        public FindExamDataImagesResult() : base(APITags.FindExamDataImagesResult)
        {
            _examDatas = new ListElement();
            AddMessage(APITags.ExamDataImages, _examDatas);
        }

        private FindExamDataImagesResult(Message message) : base(message)
        {
            _examDatas = GetElement<ListElement>(APITags.ExamDataImages);
        }

        public void Add(ExamImageMessage examDataMessage)
        {
            _examDatas.AddMessage(examDataMessage);
        }

        public static FindExamDataImagesResult Convert(Message message)
        {
            if (message.Tag != APITags.FindExamDataImagesResult)
                return null;
            return new FindExamDataImagesResult(message);
        }
    }
}
