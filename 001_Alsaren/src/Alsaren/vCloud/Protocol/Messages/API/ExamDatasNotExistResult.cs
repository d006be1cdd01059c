/*
 * Carries a reply with no payload, only the APITags.ExamDatasNotExistResult tag. The parameterless
 * constructor builds it for sending, and Convert wraps a received Message again, returning null
 * when its tag differs.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class ExamDatasNotExistResult : DictionaryMessage
    {
        public ExamDatasNotExistResult()
            : base(APITags.ExamDatasNotExistResult)
        {

        }

        public ExamDatasNotExistResult(Message message)
            : base(message)
        {

        }

        public static ExamDatasNotExistResult Convert(Message message)
        {
            if (message.Tag == APITags.ExamDatasNotExistResult)
            {
                return new ExamDatasNotExistResult(message);
            }

            return null;
        }
    }
}
