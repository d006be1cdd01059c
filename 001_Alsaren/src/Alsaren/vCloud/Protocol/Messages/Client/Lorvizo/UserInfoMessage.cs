/*
 * Packs a user's id and name under the LorvizoUserInfo tag; ImageCommentMessage nests it and, when
 * that tag is present, rebuilds it through Convert.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo
{
    /// <summary>
    /// Lorvizo用户信息消息
    /// </summary>
    [Serializable]
    public class UserInfoMessage : DictionaryMessage
    {
        public string Id { get; }
        
        public string Name { get; }

        public UserInfoMessage(string id, string account) : base(LorvizoTags.LorvizoUserInfo)
        {
            Id = id;
            AddMessage(LorvizoTags.ID, new StringElement(id));
            // The account argument becomes Name and travels under the Name tag, which the reading
            // constructor reads back into Name.
            Name = account;
            AddMessage(LorvizoTags.Name, new StringElement(account));
        }

        private UserInfoMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(LorvizoTags.ID).Value;
            Name = GetElement<StringElement>(LorvizoTags.Name).Value;
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        public static UserInfoMessage Convert(Message message)
        {
            // Any other tag yields null instead of an exception.
            if (message.Tag != LorvizoTags.LorvizoUserInfo)
                return null;
            return new UserInfoMessage(message);
        }
    }
}
