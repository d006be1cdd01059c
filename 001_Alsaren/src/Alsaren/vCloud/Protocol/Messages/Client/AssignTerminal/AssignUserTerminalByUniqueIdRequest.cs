/*
 * Carries an account id and a terminal unique id under the AssignUserTerminalByUniqueIdRequest
 * tag, built either from the two strings or rebuilt from a received Message through Convert.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal
{
    /// <summary>
    /// Links an existing terminal to the account by its unique id (a cart system's ultrasound box).
    /// </summary>
    internal class AssignUserTerminalByUniqueIdRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public string UniqueId { get; }

        /// <summary>
        /// Stores each value in its property and adds it as a StringElement under the matching
        /// AssignTerminalTags tag, so properties and elements hold the same strings.
        /// </summary>
        public AssignUserTerminalByUniqueIdRequest(string accountId, string uniqueId) : base(AssignTerminalTags.AssignUserTerminalByUniqueIdRequest)
        {
            AccountId = accountId;
            AddMessage(AssignTerminalTags.AccountId, new StringElement(accountId));

            UniqueId = uniqueId;
            AddMessage(AssignTerminalTags.UniqueId, new StringElement(uniqueId));
        }

        private AssignUserTerminalByUniqueIdRequest(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(AssignTerminalTags.AccountId).Value;
            UniqueId = GetElement<StringElement>(AssignTerminalTags.UniqueId).Value;
        }

        /// <summary>
        /// Returns null for a foreign tag.
        /// </summary>
        public static AssignUserTerminalByUniqueIdRequest Convert(Message message)
        {
            // Checked first so the private constructor, reachable only through Convert, reads
            // elements only from a message carrying this tag.
            if (message.Tag != AssignTerminalTags.AssignUserTerminalByUniqueIdRequest)
            {
                return null;
            }

            return new AssignUserTerminalByUniqueIdRequest(message);
        }
    }
}
