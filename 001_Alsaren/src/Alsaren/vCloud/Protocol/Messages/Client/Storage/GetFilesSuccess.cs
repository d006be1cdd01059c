/*
 * Returns the contents of several files in one message, each buffer as an entry of a list under
 * FileDatas; the reading constructor turns that list back into buffers in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// 批量获取存储成功返回消息
    /// </summary>
    [Serializable]
    internal class GetFilesSuccess : DictionaryMessage
    {
        /// <summary>
        /// 文件数据
        /// </summary>
        public IReadOnlyList<IBuffer> FileDatas { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetFilesSuccess"/> class.
        /// </summary>
        /// <param name="fileDatas">文件数据</param>
        public GetFilesSuccess(IEnumerable<IBuffer> fileDatas) : base(StorageTags.GetFilesSuccess)
        {
            // Copying into a new list keeps FileDatas independent of later changes to the caller's
            // sequence; a null sequence makes this constructor throw ArgumentNullException.
            FileDatas = new List<IBuffer>(fileDatas);
            var list = new ListElement();
            if (FileDatas != null)
            {
                foreach (var fileData in FileDatas)
                {
                    list.AddMessage(StorageTags.FileData, new BufferElement(fileData));
                }
            }

            AddMessage(StorageTags.FileDatas, list);
        }

        private GetFilesSuccess(Message message) : base(message)
        {
            // Entries are cast to BufferElement, so an entry of another element type throws
            // InvalidCastException; ToList fixes the result into a list.
            FileDatas = GetElement<ListElement>(StorageTags.FileDatas).Value.Select(x => ((BufferElement) x.Element).Value).ToList();
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>转换后的消息</returns>
        public static GetFilesSuccess Convert(Message message)
        {
            if (message.Tag != StorageTags.GetFilesSuccess)
                return null;
            return new GetFilesSuccess(message);
        }
    }
}
