/*
 * Request for the images of an exam identified by a terminal record id, carried as one string
 * element under APITags.TerminalRecordId; Convert wraps a received message only when its tag
 * matches and otherwise returns null, and the wrapping constructor then reads the id back from the
 * element the sending constructor wrote.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class FindExamDataImagesByRecordIdRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }

        public FindExamDataImagesByRecordIdRequest(string terminalRecordId) : base(APITags.FindExamDataImagesByRecordIdRequest)
        {
            TerminalRecordId = terminalRecordId;
            AddMessage(APITags.TerminalRecordId, new StringElement(terminalRecordId));
        }

        public FindExamDataImagesByRecordIdRequest(Message message) : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(APITags.TerminalRecordId).Value;
        }

        public static FindExamDataImagesByRecordIdRequest Convert(Message message)
        {
            if (message.Tag == APITags.FindExamDataImagesByRecordIdRequest)
            {
                return new FindExamDataImagesByRecordIdRequest(message);
            }

            return null;
        }
    }
}
