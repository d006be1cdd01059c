/*
 * Carries an account id and a terminal id as strings under the AccountId and TerminalId tags of a
 * DeleteUserTerminalRequest message. The private constructor reads both back and is reached only
 * through Convert, which returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal
{
    internal class DeleteUserTerminalRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public string TerminalId { get; }

        public DeleteUserTerminalRequest(string accountId, string terminalId)
            : base(AssignTerminalTags.DeleteUserTerminalRequest)
        {
            this.AccountId = accountId;
            this.AddMessage(AssignTerminalTags.AccountId, new StringElement(accountId));
            this.TerminalId = terminalId;
            this.AddMessage(AssignTerminalTags.TerminalId, new StringElement(terminalId));
        }

        /// <summary>
        /// Private, so received messages must go through Convert, which checks the tag first.
        /// </summary>
        private DeleteUserTerminalRequest(Message message)
            : base(message)
        {
            this.AccountId = this.GetElement<StringElement>(AssignTerminalTags.AccountId).Value;
            this.TerminalId = this.GetElement<StringElement>(AssignTerminalTags.TerminalId).Value;
        }

        public static DeleteUserTerminalRequest Convert(Message message)
        {
            return message.Tag != AssignTerminalTags.DeleteUserTerminalRequest ? null : new DeleteUserTerminalRequest(message);
        }
    }
}
