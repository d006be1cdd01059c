using System;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// 获取文件成功消息
    /// </summary>
    [Serializable]
    internal class GetFileSuccess : DictionaryMessage
    {
        /// <summary>
        /// 文件数据
        /// </summary>
        public IBuffer FileData { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetFileSuccess"/> class.
        /// </summary>
        /// <param name="fileData">文件数据</param>
        public GetFileSuccess(IBuffer fileData) : base(StorageTags.GetFileSuccess)
        {
            FileData = fileData;
            // The buffer is wrapped as given, not copied in this class.
            AddMessage(StorageTags.FileData, new BufferElement(fileData));
        }

        private GetFileSuccess(Message message) : base(message)
        {
            // Reads the buffer back; the FileData tag must be present.
            FileData = GetElement<BufferElement>(StorageTags.FileData).Value;
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>转换后的消息</returns>
        public static GetFileSuccess Convert(Message message)
        {
            // A tag mismatch gives null rather than an exception.
            if (message.Tag != StorageTags.GetFileSuccess)
                return null;
            return new GetFileSuccess(message);
        }
    }
}
