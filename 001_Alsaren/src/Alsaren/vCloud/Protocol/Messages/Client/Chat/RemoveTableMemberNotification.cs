/*
 * Announces that a member was removed from a chat table, giving the table id and the removed
 * member's id and name. The member fields use the ChatMemberId and ChatMemberName tags. The
 * message as a whole is tagged RemovedTableMemberNotification, which Convert checks before the
 * private constructor reads the three strings back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class RemoveTableMemberNotification : DictionaryMessage
    {
        public string TableId { get; }

        public string MemberId { get; }

        public string MemberName { get; }

        public RemoveTableMemberNotification(string tableId, string memberId, string memberName) : base(ChatTags.RemovedTableMemberNotification)
        {
            TableId = tableId;
            MemberId = memberId;
            MemberName = memberName;
            AddMessage(ChatTags.TableId, new StringElement(tableId));
            // ChatMemberId is the same tag LoadFailedMessagesRequest uses for its member id.
            AddMessage(ChatTags.ChatMemberId, new StringElement(memberId));
            AddMessage(ChatTags.ChatMemberName, new StringElement(memberName));
        }

        private RemoveTableMemberNotification(Message messaage) : base(messaage)
        {
            TableId = GetElement<StringElement>(ChatTags.TableId).Value;
            MemberId = GetElement<StringElement>(ChatTags.ChatMemberId).Value;
            MemberName = GetElement<StringElement>(ChatTags.ChatMemberName).Value;
        }

        public static RemoveTableMemberNotification Convert(Message message)
        {
            if (message.Tag != ChatTags.RemovedTableMemberNotification)
            {
                return null;
            }

            return new RemoveTableMemberNotification(message);
        }
    }
}
