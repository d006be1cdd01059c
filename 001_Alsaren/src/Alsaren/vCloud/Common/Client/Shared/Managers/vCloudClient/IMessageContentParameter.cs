using Alsaren.IUS.Common.Utilities.Executors;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    /// <summary>
    /// Also carries an Id through IIdContext in addition to the members below.
    /// </summary>
    public interface IMessageContentParameter : IIdContext
    {
        /// <summary>
        /// 所在行本地唯一Key.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// 变量前缀.
        /// </summary>
        string SendMessagePrefix { get; }

        /// <summary>
        /// 发送内容.
        /// </summary>
        string Content { get; }

        /// <summary>
        /// 本次发送的资讯携带的数据表Id.
        /// </summary>
        string ChatTableId { get; }

        /// <summary>
        /// 添加KeyPrefix.
        /// </summary>
        string AddKeyPrefix();

        /// <summary>
        /// 添加文本消息请求.
        /// </summary>
        string AddSendTextPrefix();
    }
}
