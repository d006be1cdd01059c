/*
 * Request by a user to obtain a terminal record, holding the record id under TerminalRecordId and
 * the user id under RdAccountId. The public constructor takes the user id first, then the record
 * id. Convert returns null unless the tag is ObtainTerminalRecord, and otherwise reads both
 * strings back through the private constructor.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords
{
    internal class ObtainRecordRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }
        public string UserId { get; }

        public ObtainRecordRequest(string userId, string terminalRecordId)
            : base(LorvizoTags.ObtainTerminalRecord)
        {
            TerminalRecordId = terminalRecordId;
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(terminalRecordId));
            UserId = userId;
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        private ObtainRecordRequest(Message message)
            : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        public static ObtainRecordRequest Convert(Message message)
        {
            if (message.Tag != LorvizoTags.ObtainTerminalRecord)
            {
                return null;
            }
            return new ObtainRecordRequest(message);
        }
    }
}
