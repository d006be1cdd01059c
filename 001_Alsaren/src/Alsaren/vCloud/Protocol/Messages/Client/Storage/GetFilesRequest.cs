/*
 * Asks for several stored files at once by packing their tokens into one list element under
 * FileTokens; Convert checks the tag and the private constructor unpacks the list into a string
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// 请求获取多个文件消息
    /// </summary>
    [Serializable]
    internal class GetFilesRequest : DictionaryMessage
    {
        /// <summary>
        /// 文件标识
        /// </summary>
        public IEnumerable<string> FileTokens { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetFilesRequest"/> class.
        /// </summary>
        /// <param name="fileTokens">文件标识</param>
        public GetFilesRequest(IEnumerable<string> fileTokens) : base(StorageTags.GetFiles)
        {
            // The caller's sequence is kept as given, not copied, and is enumerated once here to
            // build the list.
            FileTokens = fileTokens;
            var list = new ListElement();
            // A null sequence yields an empty list element, so the reading side gets an empty list
            // rather than a missing tag.
            if (FileTokens != null)
            {
                foreach (var fileToken in FileTokens)
                {
                    list.AddMessage(StorageTags.FileToken, new StringElement(fileToken));
                }
            }

            AddMessage(StorageTags.FileTokens, list);
        }

        private GetFilesRequest(Message message) : base(message)
        {
            // Each entry's element is cast to StringElement, so an entry of any other type throws
            // InvalidCastException.
            FileTokens =
                GetElement<ListElement>(StorageTags.FileTokens).Value.Select(x => ((StringElement) x.Element).Value)
                    .ToList();
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>转换后的消息</returns>
        public static GetFilesRequest Convert(Message message)
        {
            if (message.Tag != StorageTags.GetFiles)
                return null;
            return new GetFilesRequest(message);
        }
    }
}
