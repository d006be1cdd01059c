using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// 获取文件请求消息
    /// </summary>
    [Serializable]
    internal class GetFileRequest : DictionaryMessage
    {
        /// <summary>
        /// 文件标识
        /// </summary>
        public string FileToken { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetFileRequest"/> class.
        /// </summary>
        /// <param name="fileToken">文件标识</param>
        public GetFileRequest(string fileToken) : base(StorageTags.GetFile)
        {
            FileToken = fileToken;
            // The token is written as given; this class neither checks nor changes it.
            AddMessage(StorageTags.FileToken, new StringElement(fileToken));
        }

        private GetFileRequest(Message message) : base(message)
        {
            // Reads the token back; the FileToken tag must be present.
            FileToken = GetElement<StringElement>(StorageTags.FileToken).Value;
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>转换后的消息</returns>
        public static GetFileRequest Convert(Message message)
        {
            // A tag mismatch gives null rather than an exception.
            if (message.Tag != StorageTags.GetFile)
                return null;
            return new GetFileRequest(message);
        }
    }
}
