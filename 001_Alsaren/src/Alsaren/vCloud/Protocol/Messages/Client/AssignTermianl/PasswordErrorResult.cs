/*
 * Reports a password error through its tag alone, AssignTerminalTags.PasswordError. It holds no
 * elements, and Convert returns null for any other tag and otherwise wraps the received message.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class PasswordErrorResult : DictionaryMessage
    {
        public PasswordErrorResult() : base(AssignTerminalTags.PasswordError)
        {
        }

        private PasswordErrorResult(Message message) : base(message)
        {
        }

        public static PasswordErrorResult Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.PasswordError)
            {
                return null;
            }
            return new PasswordErrorResult(message);
        }
    }
}
