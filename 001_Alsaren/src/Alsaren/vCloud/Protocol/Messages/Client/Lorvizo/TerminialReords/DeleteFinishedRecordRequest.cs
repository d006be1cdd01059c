/*
 * Request to delete a user's finished terminal record, holding the record id under
 * TerminalRecordId and the user id under RdAccountId. The public constructor takes the user id
 * first, then the record id. Convert returns null unless the tag is DeleteFinishedTerminalRecord,
 * and otherwise reads both strings back through the private constructor.
 */
using System;
using Alsaren.IUS.Common.Transfer;



namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords
{
    internal class DeleteFinishedRecordRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }
        public string UserId { get; }

        public DeleteFinishedRecordRequest(string userId, string terminalRecordId)
            : base(LorvizoTags.DeleteFinishedTerminalRecord)
        {
            TerminalRecordId = terminalRecordId;
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(terminalRecordId));
            UserId = userId;
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        private DeleteFinishedRecordRequest(Message message)
            : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        public static DeleteFinishedRecordRequest Convert(Message message)
        {
            if (message.Tag != LorvizoTags.DeleteFinishedTerminalRecord)
            {
                return null;
            }
            return new DeleteFinishedRecordRequest(message);
        }
    }
}
