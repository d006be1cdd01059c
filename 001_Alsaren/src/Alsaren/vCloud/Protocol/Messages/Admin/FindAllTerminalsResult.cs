/*
 * Carries a list of terminal entries under the Terminals key of a FindAllTerminalsResult message.
 * One constructor sets up an empty list for Add to fill before sending. The other, used by Convert
 * after a tag check, looks the list up in a received message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllTerminalsResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _terminalMessages;

        #endregion

        #region Public Properties

        /// <summary>
        /// Re-converts each stored element with TerminalMessage.Convert on every read, so changes
        /// to the returned list are not written back.
        /// </summary>
        public IReadOnlyList<TerminalMessage> TerminalMessages => _terminalMessages.Value
            .Select(TerminalMessage.Convert).ToList()
            .ToList();

        #endregion

        #region Constructors

        public FindAllTerminalsResult() : base(AdminTags.FindAllTerminalsResult)
        {
            _terminalMessages = new ListElement();
            AddMessage(AdminTags.Terminals, _terminalMessages);
        }

        public FindAllTerminalsResult(Message message) : base(message)
        {
            _terminalMessages = GetElement<ListElement>(AdminTags.Terminals);
        }

        #endregion

        #region Public Methods

        public void Add(TerminalMessage terminal)
        {
            _terminalMessages.AddMessage(terminal);
        }

        public static FindAllTerminalsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAllTerminalsResult) return null;
            return new FindAllTerminalsResult(message);
        }

        #endregion
    }
}
