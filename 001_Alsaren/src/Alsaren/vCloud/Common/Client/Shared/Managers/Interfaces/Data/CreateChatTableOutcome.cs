/*
 * Result of creating a chat table, built through one of three constructors. Each constructor
 * leaves the fields it does not take null.
 */
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class CreateChatTableOutcome
    {
        /// <summary>
        /// Success shape: the created table and a description, with RemovedUserIds left null.
        /// </summary>
        public CreateChatTableOutcome(CreateChatTableStatus createChatTableStatus, LocalChatTable chatTable, string description)
        {
            CreateChatTableStatus = createChatTableStatus;
            ChatTable = chatTable;
            Description = description;
        }

        /// <summary>
        /// Shape that lists user ids removed from the request, with no table.
        /// </summary>
        public CreateChatTableOutcome(CreateChatTableStatus createChatTableStatus, 
            IEnumerable<string> removedUserIds, string description)
        {
            CreateChatTableStatus = createChatTableStatus;
            RemovedUserIds = removedUserIds;
            Description = description;
        }

        /// <summary>
        /// Status and description only; both ChatTable and RemovedUserIds stay null.
        /// </summary>
        public CreateChatTableOutcome(CreateChatTableStatus createChatTableStatus, string description)
        {
            CreateChatTableStatus = createChatTableStatus;
            Description = description;
        }

        public LocalChatTable ChatTable { get; }
        public string Description { get; }
        public CreateChatTableStatus CreateChatTableStatus { get; }
        public IEnumerable<string> RemovedUserIds { get; }
    }
}
