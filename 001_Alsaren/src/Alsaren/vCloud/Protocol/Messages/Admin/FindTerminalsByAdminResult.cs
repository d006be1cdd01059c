/*
 * Returns one page of terminal messages plus a total count. The sender fixes the count at
 * construction, registers an empty list under Terminals and fills it with Add. The receiver takes
 * both the list element and the count from the incoming message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindTerminalsByAdminResult : DictionaryMessage
    {
        readonly ListElement _terminalMessages;
        /// <summary>
        /// Converts each stored element on every access and hands back a new list, so callers
        /// cannot change the message through it.
        /// </summary>
        public IReadOnlyList<TerminalMessage> TerminalMessages =>
            new List<TerminalMessage>(_terminalMessages.Value.Select(TerminalMessage.Convert).ToList());
        /// <summary>
        /// Independent of the number of terminals added; a result built with 50 and given 10 Adds
        /// carries 10 terminals and TotalCount 50.
        /// </summary>
        public int TotalCount { get; }
        public FindTerminalsByAdminResult(int totalCount)
            : base(AdminTags.FindTerminalsByAdminResult)
        {
            _terminalMessages = new ListElement();
            AddMessage(AdminTags.Terminals, _terminalMessages);
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }
        /// <summary>
        /// Public, so it can bypass Convert's tag check.
        /// </summary>
        public FindTerminalsByAdminResult(Message message)
            : base(message)
        {
            _terminalMessages = GetElement<ListElement>(AdminTags.Terminals);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }
        /// <summary>
        /// Appends to the registered list element, so additions after construction are carried with
        /// the message.
        /// </summary>
        public void Add(TerminalMessage terminal)
        {
            _terminalMessages.AddMessage(terminal);
        }
        public static FindTerminalsByAdminResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindTerminalsByAdminResult) return null;
            return new FindTerminalsByAdminResult(message);
        }
    }
}
