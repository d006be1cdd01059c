/*
 * Carries an error text as a single string element. AssignTerminalTags.ErrorMessage serves both as
 * the message tag and as the element key.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class DuplicatedNameResult : DictionaryMessage
    {
        public string ErrorMessage;

        public DuplicatedNameResult(string errorMessage) : base(AssignTerminalTags.ErrorMessage)
        {
            ErrorMessage = errorMessage;
            AddMessage(AssignTerminalTags.ErrorMessage, new StringElement(errorMessage));
        }

        private DuplicatedNameResult(Message message) : base(message)
        {
            ErrorMessage = GetElement<StringElement>(AssignTerminalTags.ErrorMessage).Value;
        }

        /// <summary>
        /// Unlike the other Convert methods here, this is an instance method returning Message. A
        /// caller needs an existing DuplicatedNameResult and must cast the result to read
        /// ErrorMessage.
        /// </summary>
        public Message Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.ErrorMessage)
            {
                return null;
            }

            return new DuplicatedNameResult(message);
        }
    }
}
