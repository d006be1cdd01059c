/*
 * Event arguments listing the group members removed and added, passed to the generic
 * collection-change base in that order.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class GroupMembersChangedArgs : CollectionChangedArgs<LocalUserAddress>
    {
        public GroupMembersChangedArgs(IEnumerable<LocalUserAddress> removed, IEnumerable<LocalUserAddress> added)
            : base(removed, added)
        {
        }
    }
}
