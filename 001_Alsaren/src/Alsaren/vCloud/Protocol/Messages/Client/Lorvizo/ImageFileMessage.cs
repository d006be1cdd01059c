/*
 * Carries one image file record as a tagged dictionary message. The public constructor copies each
 * value into a property and adds a matching element. The protected constructor, reached through
 * Convert, reads the same four tags back. Both sides must use the same tag set, because the
 * reading side fetches each of the four tags unconditionally.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo
{
    
    /// <summary>
    /// 图像文件消息
    /// </summary>
    [Serializable]
    public class ImageFileMessage : DictionaryMessage
    {
        /// <summary>
        /// Id标识
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// 图像质量（清晰度）
        /// </summary>
        public ImageQuality ImageQuality { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageFileMessage" /> class.
        /// </summary>
        /// <param name="id">终端数据Id标识</param>
        /// <param name="fileName">文件名</param>
        /// <param name="imageQuality">图像质量</param>
        /// <param name="createTime">创建时间</param>
        public ImageFileMessage(string id, string fileName, ImageQuality imageQuality, DateTime createTime) : base(
            LorvizoTags.TerminalDataFile)
        {
            // Id, ImageQuality and CreateTime have setters, but setting them later changes only
            // the property; the element added here keeps the constructor value.
            Id = id;
            AddMessage(LorvizoTags.TerminalDataFileId, new StringElement(id));
            FileName = fileName;
            AddMessage(LorvizoTags.TerminalDataFileName, new StringElement(fileName));
            ImageQuality = imageQuality;
            // The enum travels as its integer value and is cast back when read; a number with no
            // matching member still converts without error.
            AddMessage(LorvizoTags.ImageQuality, new IntegerElement((int)imageQuality));
            CreateTime = createTime;
            AddMessage(LorvizoTags.CreateTime, new DateTimeElement(CreateTime));
        }

        protected ImageFileMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(LorvizoTags.TerminalDataFileId).Value;
            FileName = GetElement<StringElement>(LorvizoTags.TerminalDataFileName).Value;
            ImageQuality = (ImageQuality)GetElement<IntegerElement>(LorvizoTags.ImageQuality).Value;
            CreateTime = GetElement<DateTimeElement>(LorvizoTags.CreateTime).Value;
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static ImageFileMessage Convert(Message message)
        {
            // Returns null for any other tag, so a caller can try several Convert methods on one
            // received message.
            if (message.Tag == LorvizoTags.TerminalDataFile)
                return new ImageFileMessage(message);
            else
                return null;
        }
    }
}
