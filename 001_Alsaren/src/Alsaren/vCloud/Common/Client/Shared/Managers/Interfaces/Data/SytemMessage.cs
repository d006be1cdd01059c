/*
 * Message type for system notices. It takes the same arguments as TextMessage and adds nothing but
 * its own type.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class SytemMessage : TextMessage
    {
        public SytemMessage(string id, string tableId, string senderId, string content, string text, DateTime time, bool isFromSelf) 
            : base(id, tableId, senderId, content, text, time, isFromSelf)
        {
        }
    }
}
