/*
 * Collection change arguments for local messages. The constructor passes the removed and added
 * sets unchanged to the generic base.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    /// <summary>
    /// 消息发生变化时候触发
    /// </summary>
    public class ChatMessageCollectionChangedArgs : CollectionChangedArgs<LocalMessage>
    {
        public ChatMessageCollectionChangedArgs(IEnumerable<LocalMessage> removed, IEnumerable<LocalMessage> added)
            : base(removed, added)
        {

        }
    }
}
