using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo
{
    /// <summary>
    /// 视频评论消息
    /// </summary>
    [Serializable]
    public class ImageCommentMessage : DictionaryMessage
    {

        /// <summary>
        /// 评论Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 评论描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 评分
        /// </summary>
        public double? Score { get; }

        /// <summary>
        /// 评论修改时间
        /// </summary>
        public DateTime ModifyTime { get; }
        
        /// <summary>
        /// 发表评论用户
        /// </summary>
        public UserInfoMessage User { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageCommentMessage"/> class.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="desc">评论概要.</param>
        /// <param name="score">评分</param>
        /// <param name="modifyTime">评论修改时间</param>
        /// <param name="createTime">评论创建时间</param>
        /// <param name="user">发表评论用户</param>
        public ImageCommentMessage(string id, string desc, double? score, DateTime modifyTime, DateTime createTime, UserInfoMessage user) : base(
            LorvizoTags.TerminalDataComment)
        {
            // The user is optional, but every other field is always written.
            Id = id;
            Description = desc;
            Score = score;
            ModifyTime = modifyTime;
            CreateTime = createTime;
            User = user;
            AddMessage(LorvizoTags.TerminalDataCommentId, new StringElement(id));
            AddMessage(LorvizoTags.TerminalDataCommentDesc, new StringElement(desc));
            // A null score is written as 0, so the reading side sees Score as 0 and never as null;
            // a missing score cannot be told apart from a score of zero.
            AddMessage(LorvizoTags.Score, !score.HasValue ? new DoubleElement(0) : new DoubleElement(score.Value));
            AddMessage(LorvizoTags.ModifyTime, new DateTimeElement(modifyTime));
            AddMessage(LorvizoTags.TerminalDataCommentCreateTime, new DateTimeElement(createTime));
            // The user is added as a nested message only when present, and the reading constructor
            // checks for its tag before converting it.
            if (user != null)
            {
                // The nested message is stored under its own LorvizoUserInfo tag, which the
                // reading constructor looks up.
                AddMessage(user);
            }
        }

        protected ImageCommentMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(LorvizoTags.TerminalDataCommentId).Value;
            Description = GetElement<StringElement>(LorvizoTags.TerminalDataCommentDesc).Value;
            // The received score always has a value, because the sender turns null into 0.
            Score = GetElement<DoubleElement>(LorvizoTags.Score).Value;
            ModifyTime = GetElement<DateTimeElement>(LorvizoTags.ModifyTime).Value;
            CreateTime = GetElement<DateTimeElement>(LorvizoTags.TerminalDataCommentCreateTime).Value;
            // User stays null when the sender did not include one.
            if (HasTag(LorvizoTags.LorvizoUserInfo))
            {
                User = UserInfoMessage.Convert(GetMessage(LorvizoTags.LorvizoUserInfo));
            }
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static ImageCommentMessage Convert(Message message)
        {
            // Only the TerminalDataComment tag converts; any other tag gives null.
            if (message.Tag == LorvizoTags.TerminalDataComment)
                return new ImageCommentMessage(message);
            else
                return null;
        }
    }
}
