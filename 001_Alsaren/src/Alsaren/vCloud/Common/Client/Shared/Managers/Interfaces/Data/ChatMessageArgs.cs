/*
 * Internal event arguments carrying one chat message through its IChatMessage interface.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    class ChatMessageArgs : EventArgs
    {
        public IChatMessage ChatMessage { get; }

        public ChatMessageArgs(IChatMessage chatMessage)
        {
            ChatMessage = chatMessage;
        }
    }
}
