/*
 * Asks to clear failed chat messages for one member. The request carries the member id, an integer
 * session source and a list of message ids. Each id is written as its own tagged string item
 * inside a ListElement held in _messageIdsElement. The parsing constructor takes that element from
 * the received message, so MessageIds reads built and parsed requests the same way.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class ClearFailedMessagesRequest : DictionaryMessage
    {
        private readonly ListElement _messageIdsElement;

        public ClearFailedMessagesRequest( string memberId, int sessionSource, IEnumerable<string> messageIds ) : base( ChatTags.ClearFailedMessagesRequest )
        {
            MemberId = memberId;
            SessionSource = sessionSource;

            AddMessage( ChatTags.ChatMemberId, new StringElement( memberId ) );
            AddMessage( ChatTags.SessionSource, new IntegerElement( sessionSource ) );
            _messageIdsElement = new ListElement();

            foreach( var messageId in messageIds )
            {
                // Each item is tagged MessageId and wraps a StringElement, which is the shape the
                // MessageIds getter relies on when it casts x.Element.
                _messageIdsElement.AddMessage( ChatTags.MessageId, new StringElement( messageId ) );
            }

            AddMessage( ChatTags.MessageIds, _messageIdsElement );
        }

        private ClearFailedMessagesRequest( Message message ) : base( message )
        {
            MemberId = GetElement<StringElement>( ChatTags.ChatMemberId ).Value;
            SessionSource = GetElement<IntegerElement>( ChatTags.SessionSource ).Value;
            _messageIdsElement = GetElement<ListElement>( ChatTags.MessageIds );
        }

        public string MemberId { get; }

        public int SessionSource { get; }

        public IReadOnlyList<string> MessageIds
        {
            // Makes a fresh list on each call by casting every item's element to StringElement. An
            // item holding another element type makes the cast throw InvalidCastException.
            get { return _messageIdsElement.Value.Select( x => ( ( StringElement )x.Element ).Value ).ToList(); }
        }

        public static ClearFailedMessagesRequest Convert( Message message )
        {
            return message.Tag != ChatTags.ClearFailedMessagesRequest ? null : new ClearFailedMessagesRequest( message );
        }
    }
}
