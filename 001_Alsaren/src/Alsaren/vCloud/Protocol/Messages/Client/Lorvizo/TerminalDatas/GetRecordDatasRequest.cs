/*
 * Request for the terminal data of one record, sent under GetTerminalDatas with the record id as a
 * string and a NeedCheckRecord boolean. Convert passes a received message to the protected
 * constructor, which reads both elements back by the same tags. Convert returns null when the tag
 * differs.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    internal class GetRecordDatasRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }
        public bool NeedCheckRecord { get; }

        public GetRecordDatasRequest(string terminalRecordId, bool needCheckRecord) : base(LorvizoTags.GetTerminalDatas)
        {
            TerminalRecordId = terminalRecordId;
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(terminalRecordId));
            NeedCheckRecord = needCheckRecord;
            AddMessage(LorvizoTags.NeedCheckRecord, new BoolElement(needCheckRecord));
        }

        protected GetRecordDatasRequest(Message message) : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
            NeedCheckRecord = GetElement<BoolElement>(LorvizoTags.NeedCheckRecord).Value;
        }

        public static GetRecordDatasRequest Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetTerminalDatas)
            {
                return null;
            }
            return new GetRecordDatasRequest(message);
        }
    }
}
