/*
 * Request for a single terminal datum by id, sent under the GetTerminalData tag with the id as a
 * TerminalDataId string. Convert rebuilds it from a received message, or returns null on any other
 * tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    internal class GetRecordDataRequest : DictionaryMessage
    {
        public string TerminalDateId { get; }

        public GetRecordDataRequest(string terminalDataId) : base(LorvizoTags.GetTerminalData)
        {
            TerminalDateId = terminalDataId;
            AddMessage(LorvizoTags.TerminalDataId, new StringElement(terminalDataId));
        }

        protected GetRecordDataRequest(Message message) : base(message)
        {
            // The id is read by the same TerminalDataId tag the sending constructor writes.
            TerminalDateId = GetElement<StringElement>(LorvizoTags.TerminalDataId).Value;
        }

        public static GetRecordDataRequest Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetTerminalData)
            {
                return null;
            }
            return new GetRecordDataRequest(message);
        }
    }
}
