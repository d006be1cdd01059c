/*
 * Builds and parses the chat notification that a member joined a table. The notification holds the
 * table id, member id, name and nickname as four string elements under the
 * AddedTableMemberNotification tag. The public constructor fills the properties and writes one
 * element for each. The private constructor reads the same tags back from a received Message, and
 * it is reached only through Convert, which returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class AddTableMemberNotification : DictionaryMessage
    {
        public AddTableMemberNotification( string tableId, string memberId, string memberName, string memberNickName ) : base( ChatTags.AddedTableMemberNotification )
        {
            TableId = tableId;
            MemberId = memberId;
            MemberName = memberName;
            MemberNickName = memberNickName;

            AddMessage( ChatTags.TableId, new StringElement( tableId ) );
            AddMessage( ChatTags.ChatMemberId, new StringElement( memberId ) );
            AddMessage( ChatTags.ChatMemberName, new StringElement( memberName ) );
            AddMessage( ChatTags.ChatMemberNickName, new StringElement( memberNickName ) );
        }

        /// <summary>
        /// Each field is read with the same tag the public constructor wrote, so a tag changed in
        /// one constructor must change in the other too.
        /// </summary>
        private AddTableMemberNotification( Message message ) : base( message )
        {
            TableId = GetElement<StringElement>( ChatTags.TableId ).Value;
            MemberId = GetElement<StringElement>( ChatTags.ChatMemberId ).Value;
            MemberName = GetElement<StringElement>( ChatTags.ChatMemberName ).Value;
            MemberNickName = GetElement<StringElement>( ChatTags.ChatMemberNickName ).Value;
        }

        public string TableId { get; }

        public string MemberId { get; }

        public string MemberName { get; }

        public string MemberNickName { get; }

        public static AddTableMemberNotification Convert( Message message )
        {
            return message.Tag != ChatTags.AddedTableMemberNotification ? null : new AddTableMemberNotification( message );
        }
    }
}
