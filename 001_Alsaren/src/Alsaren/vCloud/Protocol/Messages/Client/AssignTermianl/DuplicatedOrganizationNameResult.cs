/*
 * Signals a duplicated organization name by its tag alone. The message carries no elements, so the
 * two constructors only pass the tag or the received message to the base.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class DuplicatedOrganizationNameResult : DictionaryMessage
    {
        public DuplicatedOrganizationNameResult() : base(AssignTerminalTags.DuplicatedOrganizationNameResult)
        {
        }

        private DuplicatedOrganizationNameResult(Message message) : base(message)
        {
        }

        /// <summary>
        /// Returns null for other tags; otherwise wraps the received message, typed as Message.
        /// </summary>
        public static Message Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.DuplicatedOrganizationNameResult)
            {
                return null;
            }

            return new DuplicatedOrganizationNameResult(message);
        }
    }
}
