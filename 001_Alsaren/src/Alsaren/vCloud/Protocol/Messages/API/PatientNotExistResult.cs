/*
 * Bodyless reply meaning a requested patient was not found; neither constructor adds anything, so
 * the tag alone carries the meaning, and Convert returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class PatientNotExistResult : DictionaryMessage
    {
        public PatientNotExistResult() : base(APITags.PatientNotExistResult)
        {
        }

        public PatientNotExistResult(Message message) : base(message)
        {
        }

        public static PatientNotExistResult Convert(Message message)
        {
            if (message.Tag != APITags.PatientNotExistResult)
                return null;
            return new PatientNotExistResult(message);
        }
    }
}
