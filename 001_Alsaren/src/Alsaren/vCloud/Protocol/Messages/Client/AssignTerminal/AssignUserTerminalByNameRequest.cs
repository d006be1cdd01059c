/*
 * Asks to assign a terminal to an account by terminal name and password, stored as three string
 * elements under AccountId, TerminalName and TerminalPassword. The public constructor writes the
 * properties and elements together. Convert hands a message with the
 * AssignUserTerminalByNameRequest tag to the private constructor, which reads the same three keys
 * back.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal
{
    internal class AssignUserTerminalByNameRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public string TerminalName { get; }

        public string TerminalPassword { get; }

        /// <summary>
        /// The third parameter is named termianlPassword and is stored as TerminalPassword under
        /// the TerminalPassword key.
        /// </summary>
        public AssignUserTerminalByNameRequest(string accountId, string terminalName, string termianlPassword) : base(AssignTerminalTags.AssignUserTerminalByNameRequest)
        {
            AccountId = accountId;
            AddMessage(AssignTerminalTags.AccountId, new StringElement(accountId));

            TerminalName = terminalName;
            AddMessage(AssignTerminalTags.TerminalName, new StringElement(terminalName));

            TerminalPassword = termianlPassword;
            AddMessage(AssignTerminalTags.TerminalPassword, new StringElement(termianlPassword));
        }

        private AssignUserTerminalByNameRequest(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(AssignTerminalTags.AccountId).Value;
            TerminalName = GetElement<StringElement>(AssignTerminalTags.TerminalName).Value;
            TerminalPassword = GetElement<StringElement>(AssignTerminalTags.TerminalPassword).Value;
        }

        /// <summary>
        /// Returns null for other tags. A null message throws at the tag check, and errors from the
        /// element reads are not caught.
        /// </summary>
        public static AssignUserTerminalByNameRequest Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.AssignUserTerminalByNameRequest)
            {
                return null;
            }

            return new AssignUserTerminalByNameRequest(message);
        }
    }
}
