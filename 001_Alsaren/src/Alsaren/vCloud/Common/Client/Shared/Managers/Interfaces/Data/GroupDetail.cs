/*
 * Group snapshot built either with full details or as a bare deleted flag.
 */
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class GroupDetail
    {
        public bool IsDeleted { get; }
        public string Name { get; }
        public string Id { get; }
        public LocalUserAddress Creator { get; }
        public List<LocalTableMember> Members { get; }

        public GroupDetail(string id, string name, LocalUserAddress creator, List<LocalTableMember> members)
        {
            Id = id;
            Name = name;
            Creator = creator;
            Members = members;
        }

        /// <summary>
        /// Deleted form: Id, Name and Creator stay null, but Members is an empty list so that
        /// callers can iterate it.
        /// </summary>
        public GroupDetail(bool isDeleted)
        {
            IsDeleted = isDeleted;
            Members = new List<LocalTableMember>();
        }
    }
}
