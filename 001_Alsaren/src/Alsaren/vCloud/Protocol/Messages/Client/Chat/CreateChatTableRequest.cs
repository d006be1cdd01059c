/*
 * Requests a new chat table from a creator id and a list of member ids. Member ids are stored as
 * ChatMemberId-tagged string items in a ListElement, which both constructors keep in
 * _memberIdsElement. MemberIds turns those items back into strings, and Convert returns null for
 * any tag other than CreateChatTable.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class CreateChatTableRequest : DictionaryMessage
    {
        private readonly ListElement _memberIdsElement;

        public CreateChatTableRequest( string creatorId, IEnumerable<string> memberIds ) : base( ChatTags.CreateChatTable )
        {
            CreatorId = creatorId;
            AddMessage( ChatTags.TableCreatorId, new StringElement( creatorId ) );
            _memberIdsElement = new ListElement();
            foreach( var memberId in memberIds )
            {
                // Items are written in the order the caller enumerates them, and MemberIds returns
                // them in that same order.
                _memberIdsElement.AddMessage( ChatTags.ChatMemberId, new StringElement( memberId ) );
            }
            AddMessage( ChatTags.ChatMemberIds, _memberIdsElement );
        }

        private CreateChatTableRequest( Message message ) : base( message )
        {
            CreatorId = GetElement<StringElement>( ChatTags.TableCreatorId ).Value;
            _memberIdsElement = GetElement<ListElement>( ChatTags.ChatMemberIds );
        }

        public string CreatorId { get; }

        /// <summary>
        /// Returns a new List on each read, so adding to or removing from the returned list does
        /// not change the message. Each item's element is cast to StringElement.
        /// </summary>
        public List<string> MemberIds { get { return _memberIdsElement.Value.Select( x => ( ( StringElement )x.Element ).Value ).ToList(); } }

        public static CreateChatTableRequest Convert( Message message ) { return message.Tag != ChatTags.CreateChatTable ? null : new CreateChatTableRequest( message ); }
    }
}
