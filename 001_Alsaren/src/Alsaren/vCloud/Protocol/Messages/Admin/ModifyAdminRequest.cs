/*
 * Carries the edited details of a system administrator: the Id, the two name parts, phone, email
 * and the list of feature Ids granted to them. The sending constructor stores each value in a
 * property and also writes it as a string element under its own tag, with the feature Ids packed
 * into a ListElement. The message constructor reads the same tags back, and Convert checks the
 * ModifyAdmin tag before parsing.
 */
using Alsaren.IUS.Common.Transfer;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    /// <summary>
    /// 修改系统管理员服务请求。
    /// </summary>
    class ModifyAdminRequest : DictionaryMessage
    {
        /// <summary>
        /// 获取管理员 Id。
        /// </summary>
        public string AdminId { get; }

        /// <summary>
        /// 获取系统管理员的姓。
        /// </summary>
        public string LastName { get; }

        /// <summary>
        /// 获取系统管理员的名。
        /// </summary>
        public string FirstName { get; }

        /// <summary>
        /// 获取系统管理员的手机号。
        /// </summary>
        public string Phone { get; }

        /// <summary>
        /// 获取系统管理员的邮箱。
        /// </summary>
        public string Email { get; }

        /// <summary>
        /// 获取系统管理员的应用功能 ID 列表。
        /// </summary>
        public IReadOnlyList<string> FeatureIds { get; }

        /// <summary>
        /// 实例化一个修改系统管理员服务请求。
        /// </summary>
        /// <param name="id">管理员 Id</param>
        /// <param name="firstName">系统管理员名</param>
        /// <param name="lastName">系统管理员姓</param>
        /// <param name="phone">系统管理员手机号</param>
        /// <param name="email">系统管理员邮箱</param>
        /// <param name="featureIds">功能码</param>
        public ModifyAdminRequest(string id, string firstName, string lastName, string phone, string email, string[] featureIds) : base(AdminTags.ModifyAdmin)
        {
            AdminId = id;
            LastName = lastName;
            FirstName = firstName;
            Phone = phone;
            Email = email;
            AddMessage(AdminTags.AdminId, new StringElement(id));
            AddMessage(AdminTags.LastName, new StringElement(lastName));
            AddMessage(AdminTags.FirstName, new StringElement(firstName));
            AddMessage(AdminTags.Phone, new StringElement(phone));
            AddMessage(AdminTags.Email, new StringElement(email));

            // FeatureIds keeps the caller's array itself, while the list element gets its own
            // string elements; a null array makes the foreach throw NullReferenceException.
            FeatureIds = featureIds;
            var list = new ListElement();
            foreach (var id1 in featureIds)
            {
                // Each feature Id is added under AdminTags.ID inside the list; the reader ignores
                // these inner tags and reads the items in order. Example: { "a", "b" } becomes two
                // string elements and reads back as { "a", "b" }.
                list.AddMessage(AdminTags.ID, new StringElement(id1));
            }
            AddMessage(AdminTags.FeatureIds, list);
        }

        /// <summary>
        /// 使用消息载体构造请求。这个方法主要是给序列化和内部使用。
        /// </summary>
        /// <param name="message">消息</param>
        public ModifyAdminRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            LastName = GetElement<StringElement>(AdminTags.LastName).Value;
            FirstName = GetElement<StringElement>(AdminTags.FirstName).Value;
            Phone = GetElement<StringElement>(AdminTags.Phone).Value;
            Email = GetElement<StringElement>(AdminTags.Email).Value;
            // Each list item's Element is cast to StringElement, so an item of another type throws
            // InvalidCastException; the result is a new array.
            FeatureIds = GetElement<ListElement>(AdminTags.FeatureIds).Value.Select(x => ((StringElement) x.Element).Value).ToArray();
        }

        /// <summary>
        /// 把消息转换成修改系统管理员服务请求。
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns></returns>
        public new static ModifyAdminRequest Convert(Message message)
        {
            return message.Tag != AdminTags.ModifyAdmin ? null : new ModifyAdminRequest(message);
        }
    }
}
