/*
 * A private recipient holds the current chat. Accept sets it and raises ChatAccepted, End clears
 * it, and the recipient's Ended reaches callers as the manager's Disconnected.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// Keeps the live chat under way: a call the recipient accepts is the current chat until it
    /// ends.
    /// </summary>
    internal class ChatLiveManager : ClientManager, IChatLiveManager
    {
        private readonly ChatLiveRecipient _recipient = new ChatLiveRecipient();

        public bool IsChatting => _recipient.CurrentChatInfo != null;

        public CurrentChatInfo CurrentChatInfo => _recipient.CurrentChatInfo;

        public IChatLiveRecipient Recipient => _recipient;

        public event Action Disconnected;

        public ChatLiveManager()
        {
            // Disconnected fires only through Ended, so an End with no chat under way raises
            // nothing.
            _recipient.Ended += () => Disconnected?.Invoke();
        }

        private class ChatLiveRecipient : IChatLiveRecipient
        {
            public CurrentChatInfo CurrentChatInfo { get; private set; }

            public event EventHandler<CurrentChatInfo> ChatAccepted;

            public void Accept(CurrentChatInfo chatInfo)
            {
                // Set before raising ChatAccepted so handlers already see the chat as current.
                CurrentChatInfo = chatInfo;
                ChatAccepted?.Invoke(this, chatInfo);
            }

            public event Action Ended;

            public void End()
            {
                // Read before clearing, so a second End, or an End before any Accept, raises no
                // Ended.
                var wasChatting = CurrentChatInfo != null;
                CurrentChatInfo = null;
                if (wasChatting)
                {
                    Ended?.Invoke();
                }
            }
        }
    }
}
