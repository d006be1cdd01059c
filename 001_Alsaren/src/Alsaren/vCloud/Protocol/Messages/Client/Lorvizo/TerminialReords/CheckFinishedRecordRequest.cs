/*
 * Builds or reads a request tagged CheckFinishedTerminalRecord that carries a terminal record id
 * and a user id. The public constructor stores each value in a property and writes it as a string
 * element. The private constructor reads both back from a received Message, and it is reached only
 * through Convert.
 */
using Alsaren.IUS.Common.Transfer;
namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords
{
    internal class CheckFinishedRecordRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }

        public string UserId { get; }

        public CheckFinishedRecordRequest(string userId, string terminalRecordId)
            : base(LorvizoTags.CheckFinishedTerminalRecord)
        {
            TerminalRecordId = terminalRecordId;
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(terminalRecordId));
            UserId = userId;
            // The user id is written under RdAccountId, so the reading constructor must fetch it
            // by that tag.
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        private CheckFinishedRecordRequest(Message message)
            : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        /// <summary>
        /// Returns null instead of throwing when the tag differs, so callers can try several
        /// Convert methods on one message.
        /// </summary>
        public static CheckFinishedRecordRequest Convert(Message message)
        {
            if (message.Tag == LorvizoTags.CheckFinishedTerminalRecord)
            {
                return new CheckFinishedRecordRequest(message);
            }
            return null;
        }
    }






}
