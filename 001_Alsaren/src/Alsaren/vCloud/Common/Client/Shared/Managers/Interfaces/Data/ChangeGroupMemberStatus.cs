/*
 * Result of changing group membership: a status and, optionally, ids listed as invalid.
 * InvalidUserIds is null when none are passed.
 */
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ChangeGroupMemberStatus
    {
        public IEnumerable<string> InvalidUserIds { get; }
        public ChangeMemberStatus ChangeMemberStatus { get; }

        public ChangeGroupMemberStatus(ChangeMemberStatus changeStatus, IEnumerable<string> invalidUserIds = null)
        {
            ChangeMemberStatus = changeStatus;
            InvalidUserIds = invalidUserIds;
        }
    }


}
