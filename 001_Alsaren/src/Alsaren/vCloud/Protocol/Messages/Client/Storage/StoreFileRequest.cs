/*
 * Sends one file's data to storage together with an Index and a Count, all three as elements of
 * one StoreFile message; Convert or the public reading constructor restores them.
 */
using System;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// 存储文件请求消息
    /// </summary>
    [Serializable]
    internal class StoreFileRequest : DictionaryMessage
    {
        /// <summary>
        /// 文件数据
        /// </summary>
        public IBuffer FileData { get; }

        /// <summary>
        /// 索引号
        /// </summary>
        /// <value>索引号</value>
        public int Index { get; }

        /// <summary>
        /// 总数
        /// </summary>
        /// <value>总数</value>
        public int Count { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreFileRequest"/> class.
        /// </summary>
        /// <param name="fileData">文件数据</param>
        public StoreFileRequest(IBuffer fileData, int index = 0, int count = 1) : base(StorageTags.StoreFile)
        {
            FileData = fileData;
            AddMessage(StorageTags.FileData, new BufferElement(fileData));
            // With the defaults a request carries Index 0 and Count 1; neither value is checked
            // against the other, so both are sent as given.
            Index = index;
            AddMessage(StorageTags.Index, new IntegerElement(Index));
            Count = count;
            AddMessage(StorageTags.Count, new IntegerElement(Count));
        }

        /// <summary>
        /// This reading constructor is public, so it can be called directly without the tag check
        /// Convert makes; it fetches each of the three elements written above.
        /// </summary>
        public StoreFileRequest(Message message) : base(message)
        {
            FileData = GetElement<BufferElement>(StorageTags.FileData).Value;
            Index = GetElement<IntegerElement>(StorageTags.Index).Value;
            Count = GetElement<IntegerElement>(StorageTags.Count).Value;
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>转换后的消息</returns>
        public static StoreFileRequest Convert(Message message)
        {
            // Returns null for any other tag.
            if (message.Tag != StorageTags.StoreFile)
                return null;
            return new StoreFileRequest(message);
        }
    }
}
