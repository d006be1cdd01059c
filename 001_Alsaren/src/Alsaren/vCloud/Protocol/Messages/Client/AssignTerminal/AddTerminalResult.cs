/*
 * Returns the ids of an added terminal and of its organization as two string elements, under
 * TerminalId and OrganizationId, in a message tagged AddTerminalResult. Convert rebuilds the
 * message from a received one.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal
{
    internal class AddTerminalResult : DictionaryMessage
    {
        /// <summary>
        /// The property is spelled TermianlId. It is filled from the AssignTerminalTags.TerminalId
        /// element, and code reading the result must use this spelling.
        /// </summary>
        public string TermianlId { get; }

        public string OrganizationId { get; }

        public AddTerminalResult(string terminalId, string organizationId) : base(AssignTerminalTags.AddTerminalResult)
        {
            TermianlId = terminalId;
            AddMessage(AssignTerminalTags.TerminalId, new StringElement(terminalId));

            OrganizationId = organizationId;
            AddMessage(AssignTerminalTags.OrganizationId, new StringElement(organizationId));
        }

        private AddTerminalResult(Message message) : base(message)
        {
            TermianlId = GetElement<StringElement>(AssignTerminalTags.TerminalId).Value;
            OrganizationId = GetElement<StringElement>(AssignTerminalTags.OrganizationId).Value;
        }

        public static AddTerminalResult Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.AddTerminalResult)
            {
                return null;
            }

            return new AddTerminalResult(message);
        }
    }
}
