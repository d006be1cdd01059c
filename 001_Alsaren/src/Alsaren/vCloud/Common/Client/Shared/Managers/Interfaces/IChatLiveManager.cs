using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The live chat (audio or video call) this client is in, if any.
    /// </summary>
    public interface IChatLiveManager : IClientManager
    {
        bool IsChatting { get; }

        CurrentChatInfo CurrentChatInfo { get; }

        /// <summary>
        /// The side that receives calls.
        /// </summary>
        IChatLiveRecipient Recipient { get; }

        /// <summary>
        /// The chat under way has ended (the connection to the other side is gone).
        /// </summary>
        event Action Disconnected;
    }

    public interface IChatLiveRecipient
    {
        /// <summary>
        /// Raised when this client accepts an incoming call.
        /// </summary>
        event EventHandler<CurrentChatInfo> ChatAccepted;

        void Accept(CurrentChatInfo chatInfo);

        void End();
    }
}
