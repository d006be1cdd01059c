/*
 * Declares the group manager, an address manager over LocalGroupAddress that also loads data
 * before the main page shows. It holds the groups and a dictionary of member lists keyed by
 * string. It raises events when members change and when a join request arrives. Its async calls
 * create, look up, search, apply to join, accept, exit, dismiss and change the members of groups.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IGroupManager : IAddressManager<LocalGroupAddress>, ILoadDataBeforeShowMainPageManager
    {
        //每一个组都会存储部分成员信息，组员信息变化后会进行储存，当登录后加载，同时会拉取所有组员的信息。
        Dictionary<string, List<LocalTableMember>> GroupMembers { get; }

        event EventHandler<string> GroupMembersChanged;

        event EventHandler<ApplyJoinInGroupEventArgs> JoinInGroupReceived;

        IEnumerable<LocalGroupAddress> Groups { get; }

        /// <summary>
        /// Takes a LocalApplyJoinGroupInfo, the same type GetAllApplyJoinGroupInfInfoes returns, so
        /// a listed request can be passed straight in.
        /// </summary>
        Task<bool> AcceptJoinIntoGroupAsync(LocalApplyJoinGroupInfo applyJoinGroupInfo);

        Task<GroupDetail> GetGroupDetailAsync(string groupId);

        /// <summary>
        /// description defaults to an empty string, so a request can be sent with only the group
        /// id.
        /// </summary>
        Task<ApplyResultInfo> ApplyJoinIntoGroupAsync(string groupId, string description = "");

        Task<CreateGroupOutcome> CreateGroupAsync(string groupName, IEnumerable<LocalUserAddress> members);

        /// <summary>
        /// 退出群，这个操作会把群数据清除掉
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        Task<bool> ExitGroupAsync(string groupId);

        /// <summary>
        /// 解散组，这个操作会把群数据清除掉
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        Task<bool> DismissGroupAsync(string groupId);

        /// <summary>
        /// 用来添加群成员，删除群成员
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="addedMembers"></param>
        /// <param name="removedMembers"></param>
        /// <returns></returns>
        Task<ChangeMemberStatus> ChangeGroupMembersAsync(string groupId, IEnumerable<LocalUserAddress> addedMembers, IEnumerable<LocalUserAddress> removedMembers);

        Task<IEnumerable<LocalGroupAddress>> SearchGroupAddress(string keyword);
        IEnumerable<LocalApplyJoinGroupInfo> GetAllApplyJoinGroupInfInfoes();
    }
}
