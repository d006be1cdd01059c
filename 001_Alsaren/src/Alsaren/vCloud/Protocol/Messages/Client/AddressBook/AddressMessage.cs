/*
 * Address-book protocol messages, built on DictionaryMessage or on AddressBaseMessagee. A public
 * constructor stores values and adds tagged elements, and a constructor over a received Message
 * reads the same AddressBookTags keys back. Static Convert methods test the tag, return null on a
 * mismatch and otherwise parse. Some messages nest others: GetUserAddressResult carries a
 * UserAddressMessage and JoinGroupNotification a GroupAddressMessage. The child is added whole and
 * recovered by fetching it by its tag and passing it to its own Convert. Subclasses of
 * AddressBaseMessagee hand their tag, id and name to that base and add only their extra elements.
 */
using System;
using System.Text;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    /// <summary>
    /// Asks for a single user address entry. The id goes under UserAddressId, the same key
    /// UserAddressNotExistResult uses when it reports an entry as missing.
    /// </summary>
    internal class GetUserAddressRequest : DictionaryMessage
    {
        public string AddressId { get; }

        public GetUserAddressRequest(string addressId) : base(AddressBookTags.GetUserAddress)
        {
            AddressId = addressId;
            AddMessage(AddressBookTags.UserAddressId, new StringElement(addressId));
        }

        GetUserAddressRequest(Message message) : base(message)
        {
            AddressId = GetElement<StringElement>(AddressBookTags.UserAddressId).Value;
        }

        public static GetUserAddressRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.GetUserAddress)
            {
                return null;
            }
            return new GetUserAddressRequest(message);
        }
    }

    internal class GetUserAddressResult : DictionaryMessage
    {
        /// <summary>
        /// Null after parsing when the child fetched by UserAddress does not carry that tag.
        /// </summary>
        public UserAddressMessage UserAddress { get; }

        public GetUserAddressResult(UserAddressMessage userAddress) : base(AddressBookTags.GetUserAddressResult)
        {
            UserAddress = userAddress;
            // The whole UserAddressMessage is added as a child. It carries the UserAddress tag
            // that it passes to its base, and that tag is the key the reading constructor fetches.
            AddMessage(userAddress);
        }

        GetUserAddressResult(Message message) : base(message)
        {
            // Goes through UserAddressMessage.Convert, so a child whose tag is not UserAddress
            // leaves UserAddress null instead of throwing here.
            UserAddress = UserAddressMessage.Convert(GetMessage(AddressBookTags.UserAddress));
        }

        public static GetUserAddressResult Convert(Message message)
        {
            if (message.Tag != AddressBookTags.GetUserAddressResult)
            {
                return null;
            }
            return new GetUserAddressResult(message);
        }
    }

    // 组地址本
    // [Tag.AddressBook.Group::Element]
    // Id {Tag.AddressBook.Id::String}
    // Name {Tag.AddressBook.Name::String}

    internal class GroupAddressMessage : AddressBaseMessagee
    {
        /// <summary>
        /// Adds nothing of its own: the id and name go to the base together with the GroupAddress
        /// tag.
        /// </summary>
        public GroupAddressMessage(string id, string name) : base(AddressBookTags.GroupAddress, id, name)
        {
        }

        /// <summary>
        /// Reading the id and name is left entirely to the base constructor.
        /// </summary>
        GroupAddressMessage(Message message) : base(message)
        {

        }

        public static GroupAddressMessage Convert(Message message)
        {
            if (message.Tag != AddressBookTags.GroupAddress)
            {
                return null;
            }
            return new GroupAddressMessage(message);
        }
    }

    // 组创建通知（多端使用）
    // [Tag.Account.GroupCreatedNotification::Element]
    // GroupId {Tag.Account.GroupId::String} 组Id

    internal class GroupCreatedNotification : DictionaryMessage
    {
        /// <summary>
        /// The group id, the only element this message carries.
        /// </summary>
        public string GroupId { get; }

        public GroupCreatedNotification(string groupId) : base(AddressBookTags.GetUserAddress)
        {
            GroupId = groupId;
            AddMessage(AddressBookTags.GroupId, new StringElement(groupId));
        }

        GroupCreatedNotification(Message message) : base(message)
        {
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
        }

        public static GroupCreatedNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.GetUserAddress)
            {
                return null;
            }
            return new GroupCreatedNotification(message);
        }
    }

    // 组创建者
    // [Tag.AddressBook.GroupCreator::Element]
    // Id {Tag.AddressBook.Id::String}
    // Name {Tag.AddressBook.Name::String}

    // [Tag.AddressBook.GroupCreator::Contain elements]
    // SmallHeadImage {Tag.AddressBook.SmallHeadImage::Buffer}
    // NickName {Tag.AddressBook.NickName::String}

    internal class GroupCreatorMessage : AddressBaseMessagee
    {
        public byte[] SmallHeadImage { get; }

        public string NickName { get; }

        /// <summary>
        /// Same extra fields and keys as GroupMasterMessage; only the tag given to the base tells
        /// the two apart.
        /// </summary>
        public GroupCreatorMessage(string id, string name, byte[] smallHeadImage, string nickName) : base(AddressBookTags.GroupCreator, id, name)
        {
            NickName = nickName;
            // A null image becomes an empty array, so a BufferElement is always written. As a
            // result, a null image and an empty image look the same to the receiver.
            SmallHeadImage = smallHeadImage ?? new byte[0];
            AddMessage(AddressBookTags.SmallHeadImage, new BufferElement(new ByteBuffer(SmallHeadImage)));
            AddMessage(AddressBookTags.NickName, new StringElement(NickName));
        }

        /// <summary>
        /// The base reads the id and name; this constructor adds only the image bytes and the
        /// nickname.
        /// </summary>
        GroupCreatorMessage(Message message) : base(message)
        {
            SmallHeadImage = GetElement<BufferElement>(AddressBookTags.SmallHeadImage).Value.GetBytes();
            NickName = GetElement<StringElement>(AddressBookTags.NickName).Value;
        }

        public static GroupCreatorMessage Convert(Message message)
        {
            if (message.Tag != AddressBookTags.GroupCreator)
            {
                return null;
            }
            return new GroupCreatorMessage(message);
        }
    }

    // 组解散通知（多端使用）
    // [Tag.Account.GroupDismissedNotification::Element]
    // GroupId {Tag.Account.GroupId::String} 组Id

    public class GroupDismissedNotification : DictionaryMessage
    {
        public string GroupId { get; }

        /// <summary>
        /// Public, unlike most messages here, while its reading constructor has no modifier and
        /// stays private.
        /// </summary>
        public GroupDismissedNotification(string groupId) : base(AddressBookTags.GroupDismissedNotification)
        {
            GroupId = groupId;
            AddMessage(AddressBookTags.GroupId, new StringElement(groupId));
        }

        /// <summary>
        /// Only the group id is read back; the receiver gets no other details about the group.
        /// </summary>
        GroupDismissedNotification(Message message) : base(message)
        {
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
        }

        public static GroupDismissedNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.GroupDismissedNotification)
            {
                return null;
            }
            return new GroupDismissedNotification(message);
        }
    }

    // 群管理员消息
    // [Tag.AddressBook.GroupMaster::Element]
    // Id {Tag.AddressBook.Id::String}
    // Name {Tag.AddressBook.Name::String}

    // [Tag.AddressBook.GroupMaster::Contain elements]
    // SmallHeadImage {Tag.AddressBook.SmallHeadImage::Buffer}
    // NickName {Tag.AddressBook.NickName::String}

    internal class GroupMasterMessage : AddressBaseMessagee
    {
        public byte[] SmallHeadImage { get; }

        public string NickName { get; }

        /// <summary>
        /// Built like GroupCreatorMessage but under the GroupMaster tag.
        /// </summary>
        public GroupMasterMessage(string id, string name, byte[] smallHeadImage, string nickName) : base(AddressBookTags.GroupMaster, id, name)
        {
            NickName = nickName;
            // The same null-to-empty substitution as in GroupCreatorMessage keeps the buffer
            // element present on every message.
            SmallHeadImage = smallHeadImage ?? new byte[0];
            AddMessage(AddressBookTags.SmallHeadImage, new BufferElement(new ByteBuffer(SmallHeadImage)));
            AddMessage(AddressBookTags.NickName, new StringElement(NickName));

        }

        GroupMasterMessage(Message message) : base(message)
        {
            SmallHeadImage = GetElement<BufferElement>(AddressBookTags.SmallHeadImage).Value.GetBytes();
            NickName = GetElement<StringElement>(AddressBookTags.NickName).Value;
        }

        public static GroupMasterMessage Convert(Message message)
        {
            if (message.Tag != AddressBookTags.GroupMaster)
            {
                return null;
            }
            return new GroupMasterMessage(message);
        }
    }

    // 组成员变更通知
    // [Tag.AddressBook.GroupMemberChangeNotification::Element]
    // GroupId {Tag.AddressBook.GroupId::String}
    internal class GroupMemberChangeNotification : DictionaryMessage
    {
        public string GroupId { get; }

        /// <summary>
        /// Names only the group, so a receiver learns that membership changed but not which
        /// members.
        /// </summary>
        public GroupMemberChangeNotification(string groupId) : base(AddressBookTags.GroupMemberChangeNotification)
        {
            GroupId = groupId;
            AddMessage(AddressBookTags.GroupId, new StringElement(GroupId));
        }

        GroupMemberChangeNotification(Message message) : base(message)
        {
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
        }

        public static GroupMemberChangeNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.GroupMemberChangeNotification)
            {
                return null;
            }
            return new GroupMemberChangeNotification(message);
        }
    }


    // 组名称变更
    // [Tag.Account.GroupNameChangedNotification::Element]
    // GroupId {Tag.Account.GroupId::String} 群ID
    // GroupName {Tag.Account.GroupName::String} 群名称
    public class GroupNameChangedNotification : DictionaryMessage
    {
        public string GroupId { get; }

        public string GroupName { get; }

        /// <summary>
        /// The id and the new name go under separate GroupId and GroupName keys and are read back
        /// from those same keys.
        /// </summary>
        public GroupNameChangedNotification(string groupId, string groupName) : base(AddressBookTags.GroupNameChangedNotification)
        {
            GroupId = groupId;
            AddMessage(AddressBookTags.GroupId, new StringElement(groupId));
            GroupName = groupName;
            AddMessage(AddressBookTags.GroupName, new StringElement(groupName));
        }

        GroupNameChangedNotification(Message message) : base(message)
        {
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
            GroupName = GetElement<StringElement>(AddressBookTags.GroupName).Value;
        }

        public static GroupNameChangedNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.GroupNameChangedNotification)
            {
                return null;
            }
            return new GroupNameChangedNotification(message);
        }
    }



    // 添加群通知
    // [Tag.Account.JoinGroupNotification::Element]
    // Group {Tag.AddressBook.Group::Element} 组对象
    internal class JoinGroupNotification : DictionaryMessage
    {
        /// <summary>
        /// Null after parsing when the child fetched by GroupAddress carries another tag.
        /// </summary>
        public GroupAddressMessage Group { get; }

        /// <summary>
        /// Takes a plain id and name and wraps them in a GroupAddressMessage. That child is added
        /// whole and carries its own GroupAddress tag.
        /// </summary>
        public JoinGroupNotification(string groupId, string groupName) : base(AddressBookTags.JoinGroupNotification)
        {
            Group = new GroupAddressMessage(groupId, groupName);
            AddMessage(Group);
        }

        JoinGroupNotification(Message message) : base(message)
        {
            // Fetches the child by GroupAddress and converts it, so the received group comes back
            // as a full GroupAddressMessage.
            Group = GroupAddressMessage.Convert(GetMessage(AddressBookTags.GroupAddress));
        }

        public static JoinGroupNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.JoinGroupNotification)
            {
                return null;
            }
            return new JoinGroupNotification(message);
        }
    }

    //System Message
    // [Tag.AddressBook.SystemMessage::Element]
    // Id {Tag.AddressBook.SystemMessageId::String}
    // MessageContent{Tag.AddressBook.SystemMessageContent::String}

    // [Tag.AddressBook.SystemMessage::Contain element]
    // Type{Tag.AddressBook.SystemMessageType::Int}

    internal class SystemMessage : DictionaryMessage
    {
        public string Id { get; }

        public string MessageContent { get; }

        public SystemMessageType Type { get; }

        /// <summary>
        /// All three fields are always written, and the type is written as an integer element.
        /// </summary>
        public SystemMessage(string id, string messageContent, SystemMessageType type) : base(AddressBookTags.SystemMessage)
        {
            Id = id;
            MessageContent = messageContent;
            Type = type;
            AddMessage(AddressBookTags.SystemMessageId, new StringElement(id));
            AddMessage(AddressBookTags.SystemMessageContent, new StringElement(messageContent));
            // The type travels as its integer value. It is cast back on read with no range check,
            // so an unknown integer still becomes a SystemMessageType value.
            AddMessage(AddressBookTags.SystemMessageType, new IntegerElement((int)type));
        }

        SystemMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AddressBookTags.SystemMessageId).Value;
            MessageContent = GetElement<StringElement>(AddressBookTags.SystemMessageContent).Value;
            Type = (SystemMessageType)GetElement<IntegerElement>(AddressBookTags.SystemMessageType).Value;
        }

        public static SystemMessage Convert(Message message)
        {
            if (message.Tag != AddressBookTags.SystemMessage)
            {
                return null;
            }
            return new SystemMessage(message);
        }               
    }

    // 用户地址本
    // [Tag.AddressBook.UserAddress::Element]
    // Id {Tag.AddressBook.Id::String}
    // Name {Tag.AddressBook.Name::String}

    // [Tag.AddressBook.UserAddress::Contain elements]
    // NickName {Tag.AddressBook.CtNNm::String} 用户昵称
    // SmallHeadImage {Tag.AddressBook.CtSMh::Buffer} 头像缩略图
    // RemarkName {Tag.AddressBook.RemarkInfo::String} 备注
    // Hospital {Tag.AddressBook.CtHpt::String} 医院
    // Phone {Tag.AddressBook.CtPhn::String} 电话
    // Region {Tag.AddressBook.CtRgn::String} 地区
    internal class UserAddressMessage : AddressBaseMessagee
    {
        /// <summary>
        /// Never null when built here, because a null argument is replaced with an empty array.
        /// </summary>
        public byte[] SmallHeadImage { get; }

        public string NickName { get; }

        public string RemarkName { get; }

        public string Hospital { get; }

        public string Phone { get; }

        public string Region { get; }

        /// <summary>
        /// The four trailing fields default to an empty string, so every element is written. This
        /// matters because the reading constructor fetches all six extra keys.
        /// </summary>
        public UserAddressMessage(
            string id,
            string name,
            byte[] smallHeadImage,
            string nickName,
            string remarkName = "",
            string hospital = "",
            string phone = "",
            string region = "")
            : base(AddressBookTags.UserAddress, id, name)
        {
            NickName = nickName;
            RemarkName = remarkName;
            // A null image becomes an empty array so the BufferElement below always has bytes to
            // wrap.
            SmallHeadImage = smallHeadImage ?? new byte[0];
            Hospital = hospital;
            Phone = phone;
            Region = region;
            AddMessage(AddressBookTags.SmallHeadImage, new BufferElement(new ByteBuffer(SmallHeadImage)));
            AddMessage(AddressBookTags.NickName, new StringElement(NickName));
            AddMessage(AddressBookTags.RemarkName, new StringElement(RemarkName));
            AddMessage(AddressBookTags.Hospital, new StringElement(Hospital));
            // Phone is stored under UserPhone, not under a key named Phone, and the reading
            // constructor uses the same UserPhone key.
            AddMessage(AddressBookTags.UserPhone, new StringElement(Phone));
            AddMessage(AddressBookTags.Region, new StringElement(Region));
        }

        /// <summary>
        /// Reads all six extra elements after the base has read the id and name.
        /// </summary>
        UserAddressMessage(Message message) : base(message)
        {
            SmallHeadImage = GetElement<BufferElement>(AddressBookTags.SmallHeadImage).Value.GetBytes();
            NickName = GetElement<StringElement>(AddressBookTags.NickName).Value;
            RemarkName = GetElement<StringElement>(AddressBookTags.RemarkName).Value;
            Hospital = GetElement<StringElement>(AddressBookTags.Hospital).Value;
            Phone = GetElement<StringElement>(AddressBookTags.UserPhone).Value;
            Region = GetElement<StringElement>(AddressBookTags.Region).Value;
        }

        public static UserAddressMessage Convert(Message message)
        {
            if (message.Tag != AddressBookTags.UserAddress)
            {
                return null;
            }
            return new UserAddressMessage(message);
        }          
    }

    // 用户不存在
    // [Tag.AddressBook.UserAddressNotExist::Element]
    // UserAddressId {Tag.AddressBook.UserAddressId::String}
    public class UserAddressNotExistResult : DictionaryMessage
    {
        /// <summary>
        /// The id of the address entry that was not found, echoed from the request's UserAddressId
        /// key.
        /// </summary>
        public string UserAddressId { get; }

        public UserAddressNotExistResult(string userAddressId) : base(AddressBookTags.UserAddressNotExist)
        {
            UserAddressId = userAddressId;
            AddMessage(AddressBookTags.UserAddressId, new StringElement(UserAddressId));
        }

        /// <summary>
        /// This reading constructor is public, so direct use skips the tag check that Convert
        /// makes.
        /// </summary>
        public UserAddressNotExistResult(Message message) : base(message)
        {
            UserAddressId = GetElement<StringElement>(AddressBookTags.UserAddressId).Value;
        }

        public static UserAddressNotExistResult Convert(Message message)
        {
            if (message.Tag != AddressBookTags.UserAddressNotExist)
            {
                return null;
            }
            return new UserAddressNotExistResult(message);
        }
    }
}
