/*
 * Describes one chat table in full: its id, name and master id, its group and course flags, and
 * its members. The sending constructor stores the scalar values, fills a list element with the
 * members and writes six tagged elements. The receiving constructor reads the same six back and
 * keeps the member list element as it is. Members and MasterName are computed from that list on
 * each read rather than stored.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class GetChatTableResult : DictionaryMessage
    {
        private readonly ListElement _membersElement;
        public string TableId { get; }
        public string TableName { get; }
        public string MasterId { get; }

        /// <summary>
        /// Looks up the member whose MemberId equals MasterId. First throws
        /// InvalidOperationException when no member matches, for example when the member list is
        /// empty.
        /// </summary>
        public string MasterName => Members.First(x => x.MemberId == MasterId).MemberName;
        public bool IsGroup { get; }

        public bool IsCourse { get; }

        /// <summary>
        /// Each access converts every entry again, so each MasterName call also converts the whole
        /// list.
        /// </summary>
        public IReadOnlyList<ChatMemberMessage> Members => _membersElement.Value.Select(ChatMemberMessage.Convert).ToList();

        public GetChatTableResult(string tableId, string tableName, string masterId, bool isGroup,
            IEnumerable<ChatMemberMessage> members, bool isCourse)
            : base(ChatTags.GetChatTableResult)
        {
            TableId = tableId;
            TableName = tableName;
            MasterId = masterId;
            IsGroup = isGroup;
            _membersElement = new ListElement();
            foreach (var member in members)
            {
                _membersElement.AddMessage((member));
            }
            IsCourse = isCourse;
            AddMessage(ChatTags.TableId, new StringElement(tableId));
            AddMessage(ChatTags.TableName, new StringElement(tableName));
            AddMessage(ChatTags.TableMasterId, new StringElement(masterId));
            AddMessage(ChatTags.ChatMembers, _membersElement);
            AddMessage(ChatTags.IsGroup, new BoolElement(IsGroup));
            AddMessage(ChatTags.IsCourse, new BoolElement(IsCourse));
        }

        private GetChatTableResult(Message message) : base(message)
        {
            TableId = GetElement<StringElement>(ChatTags.TableId).Value;
            TableName = GetElement<StringElement>(ChatTags.TableName).Value;
            MasterId = GetElement<StringElement>(ChatTags.TableMasterId).Value;
            _membersElement = GetElement<ListElement>(ChatTags.ChatMembers);
            IsGroup = GetElement<BoolElement>(ChatTags.IsGroup).Value;
            IsCourse = GetElement<BoolElement>(ChatTags.IsCourse).Value;
        }

        public static GetChatTableResult Convert(Message message)
        {
            if (message.Tag != ChatTags.GetChatTableResult)
            {
                return null;
            }

            return new GetChatTableResult(message);
        }
    }
}
