/*
 * Represents the reply to an add-storage-server request; it carries no fields of its own, only the
 * NewStorageServerResult tag, and Convert wraps a received Message as this type when that tag
 * matches and otherwise returns null.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 添加保存服务器结果
    /// </summary>
    class NewStorageServerResult : DictionaryMessage
    {
        public NewStorageServerResult()
            : base(AdminTags.NewStorageServerResult)
        {
        }

        public NewStorageServerResult(Message message)
            : base(message)
        {
        }

        /// <summary>
        /// 转换
        /// </summary>
        public new static NewStorageServerResult Convert(Message message)
        {
            return message.Tag != AdminTags.NewStorageServerResult ? null : new NewStorageServerResult(message);
        }
    }
}
