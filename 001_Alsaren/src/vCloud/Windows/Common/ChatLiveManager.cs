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

        private class ChatLiveRecipient : IChatLiveRecipient
        {
            public CurrentChatInfo CurrentChatInfo { get; private set; }

            public event EventHandler<CurrentChatInfo> ChatAccepted;

            public void Accept(CurrentChatInfo chatInfo)
            {
                CurrentChatInfo = chatInfo;
                ChatAccepted?.Invoke(this, chatInfo);
            }

            public void End()
            {
                CurrentChatInfo = null;
            }
        }
    }
}
