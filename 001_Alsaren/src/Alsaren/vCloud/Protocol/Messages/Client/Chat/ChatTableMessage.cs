/*
 * Carries a chat table as one DictionaryMessage: id, name, master id, group and course flags, and
 * its members. Members are whole ChatMemberMessage items nested in a ListElement kept in
 * _membersElement. The building constructor fills that list, and the private constructor takes it
 * from the received message. Both paths expose members through the Members getter, which turns
 * each item back into a ChatMemberMessage with ChatMemberMessage.Convert. MasterName builds on
 * Members by finding the member whose id equals MasterId.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class ChatTableMessage : DictionaryMessage
    {
        /// <summary>
        /// Kept as a field so Members can rebuild the typed list from the element the message
        /// holds, whether the message was built or parsed.
        /// </summary>
        private readonly ListElement _membersElement;

        public ChatTableMessage( string tableId, string tableName, string masterId, bool isGroup, IEnumerable<ChatMemberMessage> members, bool isCourse ) : base( ChatTags.ChatTableMessage )
        {
            TableId = tableId;
            TableName = tableName;
            MasterId = masterId;
            IsGroup = isGroup;
            _membersElement = new ListElement();
            // Members go in the list in enumeration order, each as a complete nested message with
            // its own tag.
            foreach( var chatMemberMessage in members )
            {
                _membersElement.AddMessage( chatMemberMessage );
            }
            IsCourse = isCourse;

            AddMessage( ChatTags.TableId, new StringElement( tableId ) );
            AddMessage( ChatTags.TableName, new StringElement( tableName ) );
            AddMessage( ChatTags.TableMasterId, new StringElement( masterId ) );
            AddMessage( ChatTags.ChatMembers, _membersElement );
            AddMessage( ChatTags.IsGroup, new BoolElement( IsGroup ) );
            AddMessage( ChatTags.IsCourse, new BoolElement( IsCourse ) );
        }

        private ChatTableMessage( Message message ) : base( message )
        {
            TableId = GetElement<StringElement>( ChatTags.TableId ).Value;
            TableName = GetElement<StringElement>( ChatTags.TableName ).Value;
            MasterId = GetElement<StringElement>( ChatTags.TableMasterId ).Value;
            _membersElement = GetElement<ListElement>( ChatTags.ChatMembers );
            IsGroup = GetElement<BoolElement>( ChatTags.IsGroup ).Value;
            IsCourse = GetElement<BoolElement>( ChatTags.IsCourse ).Value;
        }

        public string TableId { get; }

        public string TableName { get; }

        public string MasterId { get; }

        /// <summary>
        /// Enumerable.First throws InvalidOperationException when no member's id equals MasterId,
        /// for example master "a" with members "b" and "c".
        /// </summary>
        public string MasterName { get { return Members.First( x => x.MemberId == MasterId ).MemberName; } }

        public bool IsGroup { get; }

        public bool IsCourse { get; }

        public IReadOnlyList<ChatMemberMessage> Members
        {
            // Builds a new list on every read by converting each stored item. An item whose tag is
            // not ChatMember converts to null, and that null stays in the list.
            get { return _membersElement.Value.Select( ChatMemberMessage.Convert ).ToList(); }
        }

        public static ChatTableMessage Convert( Message message ) { return message.Tag != ChatTags.ChatTableMessage ? null : new ChatTableMessage( message ); }
    }
}
