/*
 * Declares the messaging side set up through IFeature. It sends a message built from an
 * IMessageContentParameter and returns a MessageContext. It fetches chat tables by id,
 * synchronously or asynchronously, picks the new ones out of a set of ids, creates group or
 * one-to-one chats from member lists, and loads failed messages for a LoginSource. Events fire
 * when a table is created and when messages arrive.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 供Feature使用
    /// </summary>
    public interface IMessageCenter : IFeature
    {
        event EventHandler<LocalChatTable> ChatTableCreated;
        event EventHandler<IEnumerable<IChatMessage>> ChatMessagesArrived;

        Task LoadFailedMessagesAsync(LoginSource loginSource);

        MessageContext SendMessage(IMessageContentParameter parameter);

        Task<LocalChatTable> GetChatTableAsync(String chatTableId);

        LocalChatTable GetChatTable(string chatTableId);
        /// <summary>
        ///  获取新的chatTable
        /// </summary>
        /// <param name="chatTableIds"></param>
        /// <returns></returns>
        IEnumerable<LocalChatTable> GetNewChatTables(IEnumerable<string> chatTableIds);

        Task<CreateChatTableOutcome> CreateGroupChatAsync(IList<LocalUserAddress> members);

        Task<CreateChatTableOutcome> CreateOneToOneChatAsync(IList<LocalUserAddress> members);

        String GetStorageUrl();
    }
}
