using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// 成功存储文件消息
    /// </summary>
    [Serializable]
    internal class StoreFileSuccess : DictionaryMessage
    {
        /// <summary>
        /// 文件标识
        /// </summary>
        public string FileToken { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreFileSuccess"/> class.
        /// </summary>
        /// <param name="fileToken">文件标识</param>
        public StoreFileSuccess(string fileToken) : base(StorageTags.StoreFileSuccess)
        {
            FileToken = fileToken;
            // The token returned here is the value later passed to GetFileRequest or
            // GetFilesRequest to fetch the file.
            AddMessage(StorageTags.FileToken, new StringElement(fileToken));
        }

        private StoreFileSuccess(Message message) : base(message)
        {
            // Reads the token back; the FileToken tag must be present.
            FileToken = GetElement<StringElement>(StorageTags.FileToken).Value;
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>转换后的消息</returns>
        public static StoreFileSuccess Convert(Message message)
        {
            // A tag mismatch gives null.
            if (message.Tag != StorageTags.StoreFileSuccess)
                return null;
            return new StoreFileSuccess(message);
        }
    }
}
