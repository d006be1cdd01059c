/*
 * Carries an expert user's id and name as a tagged dictionary message. It is built from values on
 * the sending side and read back from a received Message through Convert, which returns null for
 * any tag other than AdminTags.ExpertUserInfo.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    ///  专家用户信息的消息类
    /// </summary>
    internal class ExpertUserMessage : DictionaryMessage
    {
        /// <summary>
        /// 获取专家用户Id
        /// </summary>
        public string Id { get; set; }

        public string Name { get; }
        /// <summary>
        /// 专家用户信息消息的构造方法
        /// </summary>
        /// <param name="id">专家用户Id</param>
        /// <param name="name">专家用户名称</param>
        public ExpertUserMessage(string id, string name)
            : base(AdminTags.ExpertUserInfo)
        {
            // Id has a public setter, but the UserId element is written only here, so assigning Id
            // later changes the property and not the element.
            Id = id;
            Name = name;
            AddMessage(AdminTags.UserId, new StringElement(Id));
            AddMessage(AdminTags.Name, new StringElement(name));
        }

        private ExpertUserMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.UserId).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
        }

        public static ExpertUserMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.ExpertUserInfo)
                return null;

            return new ExpertUserMessage(message);
        }
    }
}
