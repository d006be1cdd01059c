/*
 * Bodyless reply meaning a requested exam was not found; the tag alone carries the meaning, and
 * Convert returns null for a message with any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class ExamNotExistResult : DictionaryMessage
    {
        public ExamNotExistResult() : base(APITags.ExamNotExistResult)
        {
        }

        public ExamNotExistResult(Message message) : base(message)
        {
        }

        public static ExamNotExistResult Convert(Message message)
        {
            if (message.Tag != APITags.ExamNotExistResult)
                return null;
            return new ExamNotExistResult(message);
        }
    }
}
