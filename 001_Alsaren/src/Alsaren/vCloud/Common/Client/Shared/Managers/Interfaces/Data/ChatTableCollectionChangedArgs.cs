/*
 * Same pattern for chat tables: the removed and added LocalChatTable sets go straight to the
 * generic CollectionChangedArgs base.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ChatTableCollectionChangedArgs : CollectionChangedArgs<LocalChatTable>
    {
        public ChatTableCollectionChangedArgs(IEnumerable<LocalChatTable> removed, IEnumerable<LocalChatTable> added)
            : base(removed, added)
        {
        }
    }
}
