/*
 * Carries a TerminalMessage and a bool IsAdd flag in a message tagged TerminalChangeNotification.
 * Convert checks that tag, and the private constructor rebuilds both values.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    /// <summary>
    /// 终端数据更新通知消息类
    /// </summary>
    internal class TerminalChangeNotification : DictionaryMessage
    {
        public TerminalMessage Terminal { get; }

        public bool IsAdd { get; }

        public TerminalChangeNotification(TerminalMessage terminal, bool isAdd) : base(AssignTerminalTags.TerminalChangeNotification)
        {
            Terminal = terminal;
            // Added without a separate key. The private constructor fetches it with GetMessage
            // under AssignTerminalTags.TerminalMessage, so it must stay reachable under that key.
            AddMessage(Terminal);

            IsAdd = isAdd;
            AddMessage(AssignTerminalTags.IsAdd, new BoolElement(IsAdd));
        }

        private TerminalChangeNotification(Message message) : base(message)
        {
            Terminal = TerminalMessage.Convert(GetMessage(AssignTerminalTags.TerminalMessage));
            // Read as a BoolElement, matching how the public constructor wrote it.
            IsAdd = GetElement<BoolElement>(AssignTerminalTags.IsAdd).Value;
        }

        public static TerminalChangeNotification Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.TerminalChangeNotification)
            {
                return null;
            }

            return new TerminalChangeNotification(message);
        }
    }
}
