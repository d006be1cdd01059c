/*
 * Carries two lists through the admin protocol: terminal infos and organization base infos, each
 * held as a ListElement under its own tag. The public constructor creates and registers both lists
 * empty, and senders then fill them with AddMessage and AddOrganizationMessage. Convert rebuilds
 * an instance from a received message with the matching tag by reading the same two keys.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    using System.Collections.Generic;
    using System.Linq;
    using IUS.Common.Transfer;
    using Client.Live;
    using Common;

    class AssignUserTerminalsNotification : DictionaryMessage
    {
        /// <summary>
        /// Each read converts every stored entry into a new list, so the result is a snapshot:
        /// entries added later do not show up in a list that was already returned.
        /// </summary>
        public IReadOnlyList<TerminalInfoMessage> TerminalMessages =>
            new List<TerminalInfoMessage>(_terminalMessages.Value.Select(TerminalInfoMessage.Convert).ToList());


        public IReadOnlyList<OrganBaseInfoMessage> OrganizationMessages =>
    new List<OrganBaseInfoMessage>(_organizationMessages.Value.Select(OrganBaseInfoMessage.Convert).ToList());

        readonly ListElement _terminalMessages;
        readonly ListElement _organizationMessages;
        /// <summary>
        /// Both lists are registered even when nothing is added to them, so a receiver that reads
        /// both keys finds them even in an empty notification.
        /// </summary>
        public AssignUserTerminalsNotification()
            : base(AssignTerminalTags.AssignUserTerminalsNotification)
        {
            _terminalMessages = new ListElement();
            AddMessage(AssignTerminalTags.Terminals, _terminalMessages);
            _organizationMessages = new ListElement();
            AddMessage(AssignTerminalTags.OrganizationInfos, _organizationMessages);
        }

        private AssignUserTerminalsNotification(Message message)
            : base(message)
        {
            _terminalMessages = GetElement<ListElement>(AssignTerminalTags.Terminals);
            _organizationMessages = GetElement<ListElement>(AssignTerminalTags.OrganizationInfos);
        }

        /// <summary>
        /// This overload appends to the terminal list and does not add a top-level element.
        /// </summary>
        public void AddMessage(TerminalInfoMessage terminal)
        {
            _terminalMessages.AddMessage(terminal);
        }
        public void AddOrganizationMessage(OrganBaseInfoMessage organizarion)
        {
            _organizationMessages.AddMessage(organizarion);
        }

        /// <summary>
        /// Returns null instead of throwing when the tag differs, so a caller can test the tag and
        /// decode in one call.
        /// </summary>
        public static AssignUserTerminalsNotification Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.AssignUserTerminalsNotification) return null;
            return new AssignUserTerminalsNotification(message);
        }
    }
}
