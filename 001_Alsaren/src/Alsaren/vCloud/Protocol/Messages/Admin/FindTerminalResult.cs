/*
 * Returns one terminal message nested in the result; the receiving constructor fetches it and
 * converts it back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindTerminalResult : DictionaryMessage
    {
        public TerminalMessage TerminalMessage { get; }
        public FindTerminalResult(TerminalMessage terminal)
            : base(AdminTags.FindTerminalResult)
        {
            TerminalMessage = terminal;
            // Added without a key, while reading fetches it under AdminTags.TerminalMessage, so
            // the two must agree.
            AddMessage(TerminalMessage);
        }
        public FindTerminalResult(Message message)
            : base(message)
        {
            // Here TerminalMessage.Convert binds to the type's static method, even though a
            // property has the same name.
            TerminalMessage = TerminalMessage.Convert(GetMessage(AdminTags.TerminalMessage));
        }
        public static FindTerminalResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindTerminalResult) return null;
            return new FindTerminalResult(message);
        }
    }
}
