/*
 * A stored chat table with a name, master id, group and course flags, last update time and an
 * in-memory list of members.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class LocalChatTable : LocalDbModelBase, IFileStorage
    {
        public string Name { get; set; }

        public string MasterId { get; set; }

        public bool IsGroup { get; set; }

        public System.DateTime LastUpdateTime { get; set; }

        public bool IsCourse { get; set; }
        
        [CustomIgnore]
        public IEnumerable<LocalTableMember> TableMembers { get; set; }

        /// <summary>
        /// Copies the given members into a new list, so later changes to the caller's collection do
        /// not reach the table; a null argument throws.
        /// </summary>
        public LocalChatTable(IEnumerable<LocalTableMember> tableMembers)
        {
            TableMembers = new List<LocalTableMember>(tableMembers);
        }

        /// <summary>
        /// Starts with an empty list so TableMembers is not null until something assigns it.
        /// </summary>
        public LocalChatTable()
        {
            TableMembers = new List<LocalTableMember>();
        }
    }
}
