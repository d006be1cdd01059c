/*
 * Carries one change to a group's members, the members added and removed plus a CommandEnable
 * flag, all fixed at construction.
 */
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public class GroupMemberChangedArgs<T> : EventArgs where T : GroupMemberBaseViewModel
    {
        public bool CommandEnable { get; }
        public IList<T> AddGroupMembers { get; }
        public IList<T> RemoveGroupMembers { get; }

        /// <summary>
        /// Either list may be null; both are stored as given, without checks.
        /// </summary>
        public GroupMemberChangedArgs(IList<T> addGroupMembers, IList<T> removeGroupMembers, bool commandEnable)
        {
            CommandEnable = commandEnable;
            AddGroupMembers = addGroupMembers;
            RemoveGroupMembers = removeGroupMembers;
        }
    }
}
