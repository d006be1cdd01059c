using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    /// <summary>
    /// 评论信息消息
    /// </summary>
    [Serializable]
    internal class DataCommentMessage : DictionaryMessage
    {
        /// <summary>
        /// 评论描述
        /// </summary>
        /// <value>评论描述</value>
        public string Description { get; }

        /// <summary>
        /// 创建时间
        /// </summary>
        /// <value>创建时间</value>
        public DateTime CreateTime { get; }

        /// <summary>
        /// 评分
        /// </summary>
        /// <value>评分</value>
        public double? Score { get; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCommentMessage" /> class.
        /// </summary>
        /// <param name="desc">评论概要.</param>
        /// <param name="score">评分</param>
        /// <param name="userName">用户姓名</param>
        /// <param name="createTime">时间</param>
        public DataCommentMessage(string desc, double? score, string userName, DateTime createTime) : base(
            LorvizoTags.TerminalDataComment)
        {
            Description = desc;
            Score = score;
            CreateTime = createTime;
            UserName = userName;
            AddMessage(LorvizoTags.TerminalDataCommentDesc, new StringElement(desc));
            // A null score is sent as 0, so after reading, Score always has a value and a missing
            // score reads the same as zero.
            AddMessage(LorvizoTags.Score, !score.HasValue ? new DoubleElement(0) : new DoubleElement(score.Value));
            AddMessage(LorvizoTags.CreateTime, new DateTimeElement(createTime));
            // The user name goes under the general Name tag, next to the comment fields.
            AddMessage(LorvizoTags.Name, new StringElement(userName));
        }

        protected DataCommentMessage(Message message) : base(message)
        {
            // All four tags must be present; fields are read by tag, so the order of these lines
            // does not matter.
            UserName = GetElement<StringElement>(LorvizoTags.Name).Value;
            Description = GetElement<StringElement>(LorvizoTags.TerminalDataCommentDesc).Value;
            Score = GetElement<DoubleElement>(LorvizoTags.Score).Value;
            CreateTime = GetElement<DateTimeElement>(LorvizoTags.CreateTime).Value;
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static DataCommentMessage Convert(Message message)
        {
            // A tag mismatch gives null rather than an exception.
            if (message.Tag == LorvizoTags.TerminalDataComment)
                return new DataCommentMessage(message);
            else
                return null;
        }
    }
}
