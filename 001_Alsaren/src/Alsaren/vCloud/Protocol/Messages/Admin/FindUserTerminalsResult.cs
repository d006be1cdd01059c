/*
 * Collects terminal messages into one list under AdminTags.Terminals in a result tagged
 * AdminTags.FindUserTerminalsResult. The sender starts empty and calls AddTerminal per item; the
 * receiver reads TerminalMessages, which builds a fresh list on each access and skips entries
 * whose conversion gives null.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    /// <summary>
    /// 查找用户下的终端服务结果。
    /// </summary>
    class FindUserTerminalsResult : DictionaryMessage
    {
        /// <summary>
        /// 获取终端列表。
        /// </summary>
        public IReadOnlyList<TerminalMessage> TerminalMessages => _terminals.Value.Select(TerminalMessage.Convert).Where(terminal => terminal != null).ToList();


        private readonly ListElement _terminals = new ListElement();

        public FindUserTerminalsResult() : base(AdminTags.FindUserTerminalsResult)
        {
            AddMessage(AdminTags.Terminals, _terminals);
        }

        private FindUserTerminalsResult(Message message) : base(message)
        {
            // Swaps the initializer's empty list for the one in the received message, so
            // TerminalMessages reads what was sent.
            _terminals = GetElement<ListElement>(AdminTags.Terminals);
        }

        public void AddTerminal(TerminalMessage terminal)
        {
            _terminals.AddMessage(terminal);
        }

        public new static FindUserTerminalsResult Convert(Message message)
        {
            return (message.Tag != AdminTags.FindUserTerminalsResult) ? null : new FindUserTerminalsResult(message);
        }
    }
}
