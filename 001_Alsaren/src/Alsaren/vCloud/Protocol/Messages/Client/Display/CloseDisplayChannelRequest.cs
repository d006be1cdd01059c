/*
 * Requests closing a display channel, identified by the channel id stored under DisplayChannelId.
 * The public constructor writes that element, and the protected constructor reads it back from a
 * received Message. Convert builds a request only for the CloseDisplayChannel tag and returns null
 * otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Display
{
    public class CloseDisplayChannelRequest : DictionaryMessage
    {
        public CloseDisplayChannelRequest( string channelId ) : base( DisplayTags.CloseDisplayChannel )
        {
            ChannelId = channelId;
            AddMessage( DisplayTags.DisplayChannelId, new StringElement( channelId ) );
        }

        /// <summary>
        /// Protected rather than private, so a derived type can also parse itself from a Message.
        /// </summary>
        protected CloseDisplayChannelRequest( Message message ) : base( message )
        {
            ChannelId = GetElement<StringElement>( DisplayTags.DisplayChannelId ).Value;
        }

        public string ChannelId { get; }

        public static CloseDisplayChannelRequest Convert( Message message )
        {
            if( message.Tag == DisplayTags.CloseDisplayChannel )
            {
                return new CloseDisplayChannelRequest( message );
            }
            return null;
        }
    }
}
