/*
 * Result of creating a group, in the same shape as the chat table outcome. It holds a status plus
 * either the new id or the removed user ids, leaving the other null.
 */
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class CreateGroupOutcome
    {
        public CreateGroupOutcome(CreateGroupStatus createGroupStatus, string id)
        {
            CreateGroupStatus = createGroupStatus;
            Id = id;
        }

        public CreateGroupOutcome(CreateGroupStatus createGroupStatus, IEnumerable<string> removedUserIds)
        {
            CreateGroupStatus = createGroupStatus;
            RemovedUserIds = removedUserIds;
        }

        /// <summary>
        /// Status alone; Id and RemovedUserIds are both null.
        /// </summary>
        public CreateGroupOutcome(CreateGroupStatus createGroupStatus)
        {
            CreateGroupStatus = createGroupStatus;
        }

        public string Id { get; }
        public CreateGroupStatus CreateGroupStatus { get; }
        public IEnumerable<string> RemovedUserIds { get; }
    }
}
