/*
 * Builds or reads a request tagged CheckToDoTerminalRecord with the same two string fields as the
 * finished-record check. Only the message tag tells the two apart. Convert gates the private
 * reading constructor by that tag.
 */
using Alsaren.IUS.Common.Transfer;
namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords
{
    internal class CheckToDoRecordRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }

        public string UserId { get; }

        public CheckToDoRecordRequest(string userId, string terminalRecordId) : base(LorvizoTags.CheckToDoTerminalRecord)
        {
            TerminalRecordId = terminalRecordId;
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(terminalRecordId));
            UserId = userId;
            // The user id is stored under RdAccountId, the same key the reading constructor looks
            // up.
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        private CheckToDoRecordRequest(Message message) : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        /// <summary>
        /// Yields null for any other tag, including CheckFinishedTerminalRecord, whose payload has
        /// the same layout.
        /// </summary>
        public static CheckToDoRecordRequest Convert(Message message)
        {
            if (message.Tag == LorvizoTags.CheckToDoTerminalRecord)
            {
                return new CheckToDoRecordRequest(message);
            }
            return null;
        }
    }






}
