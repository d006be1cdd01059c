/*
 * Request to finish a user's terminal record, holding the record id under TerminalRecordId and the
 * user id under RdAccountId. The public constructor takes the user id first, then the record id.
 * Convert returns null unless the tag is FinishTerminalRecord, and otherwise reads both strings
 * back through the private constructor.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords
{
    internal class FinishRecordRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }
        public string UserId { get; }

        public FinishRecordRequest(string userId, string terminalRecordId)
            : base(LorvizoTags.FinishTerminalRecord)
        {
            TerminalRecordId = terminalRecordId;
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(terminalRecordId));
            UserId = userId;
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        private FinishRecordRequest(Message message)
            : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        public static FinishRecordRequest Convert(Message message)
        {
            if (message.Tag != LorvizoTags.FinishTerminalRecord)
            {
                return null;
            }
            return new FinishRecordRequest(message);
        }
    }
}
