/*
 * Asks for the failed messages of one chat member, sending the member id as a string and a session
 * source as an integer. Convert checks for the LoadFailedMessages tag, and the private constructor
 * reads both values back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    class LoadFailedMessagesRequest : DictionaryMessage
    {
        public string ChatMemberId { get; }

        /// <summary>
        /// Sent as an IntegerElement. The values it may take are not checked here, so any int is
        /// passed through.
        /// </summary>
        public int SessionSource { get; }

        public LoadFailedMessagesRequest(string chatMemberId, int sessionSource)
            : base(ChatTags.LoadFailedMessages)
        {
            ChatMemberId = chatMemberId;
            SessionSource = sessionSource;
            AddMessage(ChatTags.ChatMemberId, new StringElement(chatMemberId));
            AddMessage(ChatTags.SessionSource, new IntegerElement(sessionSource));
        }

        private LoadFailedMessagesRequest(Message message) : base(message)
        {
            ChatMemberId = GetElement<StringElement>(ChatTags.ChatMemberId).Value;
            SessionSource = GetElement<IntegerElement>(ChatTags.SessionSource).Value;
        }

        public static LoadFailedMessagesRequest Convert(Message message)
        {
            if (message.Tag != ChatTags.LoadFailedMessages)
            {
                return null;
            }

            return new LoadFailedMessagesRequest(message);
        }
    }
}
