/*
 * Reports video open results for one terminal. VideoInfoNotification holds a terminal id and a
 * list of VideoStatusMessage items. Each VideoStatusMessage holds one open status, plus a login
 * source and channel info when that status is Success. A notification is built empty and then
 * filled with AddVideoStatusMessage, which appends to _videoStatuses, the element handed to
 * AddMessage in the constructor. When reading, VideoStatusMessages converts each item and drops
 * any that Convert rejects.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
    public class VideoInfoNotification : DictionaryMessage
    {
        /// <summary>
        /// Set at declaration, so the building constructor can register it before any status is
        /// added. The parsing constructor replaces it with the received list.
        /// </summary>
        private readonly ListElement _videoStatuses = new ListElement();

        public VideoInfoNotification( string terminalId ) : base( LiveVideoTags.VideoInfoNotification )
        {
            TerminalId = terminalId;

            AddMessage( LiveVideoTags.TerminalId, new StringElement( TerminalId ) );
            // Registered while still empty; statuses are appended later through
            // AddVideoStatusMessage.
            AddMessage( LiveVideoTags.VideoStatusMessages, _videoStatuses );
        }


        private VideoInfoNotification( Message message ) : base( message )
        {
            TerminalId = GetElement<StringElement>( LiveVideoTags.TerminalId ).Value;
            _videoStatuses = GetElement<ListElement>( LiveVideoTags.VideoStatusMessages );
        }

        public string TerminalId { get; }

        public IEnumerable<VideoStatusMessage> VideoStatusMessages
        {
            get
            {
                // An item whose tag is not VideoStatusMessage converts to null and is filtered
                // out, so the result holds only status messages. A new list is made on each read.
                return _videoStatuses.Value.Select( VideoStatusMessage.Convert ).Where( c => c != null ).ToList();
            }
        }


        /// <summary>
        /// Each call appends one nested status message to _videoStatuses, in call order.
        /// </summary>
        public void AddVideoStatusMessage( VideoStatusMessage message ) { _videoStatuses.AddMessage( message ); }

        public static VideoInfoNotification Convert( Message message )
        {
            if( message.Tag != LiveVideoTags.VideoInfoNotification )
            {
                return null;
            }
            return new VideoInfoNotification( message );
        }
    }

    public class VideoStatusMessage : DictionaryMessage
    {
        private VideoStatusMessage( Message message ) : base( message )
        {
            // The status is read first because it decides which other elements are present.
            Status = ( OpenVideoStatus )GetElement<IntegerElement>( LiveVideoTags.OpenVideoStatus ).Value;
            // Channel and TerminalSource are read only on Success. For any other status, Channel
            // stays null and TerminalSource keeps its default value.
            if( Status == OpenVideoStatus.Success )
            {
                Channel = ChannelInfoMessage.Convert( GetMessage( LiveVideoTags.ChannelInfoMessage ) );
                TerminalSource = ( LoginSource )GetElement<IntegerElement>( LiveVideoTags.LoginSource ).Value;
            }
        }

        public OpenVideoStatus Status { get; }

        public ChannelInfoMessage Channel { get; }

        public LoginSource TerminalSource { get; }

        /// <summary>
        /// Writes only the status, for results other than Success. A receiver parsing this message
        /// reads no channel or login source.
        /// </summary>
        public VideoStatusMessage( OpenVideoStatus status ) : base( LiveVideoTags.VideoStatusMessage )
        {
            Status = status;
            AddMessage( LiveVideoTags.OpenVideoStatus, new IntegerElement( ( int )Status ) );
        }

        /// <summary>
        /// Writes the status, the login source and the nested channel message. A receiver reads the
        /// last two back only when the status is Success.
        /// </summary>
        public VideoStatusMessage( OpenVideoStatus status, LoginSource terminalSource, ChannelInfoMessage channel )
            : base( LiveVideoTags.VideoStatusMessage )
        {
            Status = status;
            TerminalSource = terminalSource;
            Channel = channel;

            AddMessage( LiveVideoTags.OpenVideoStatus, new IntegerElement( ( int )Status ) );
            AddMessage( LiveVideoTags.LoginSource, new IntegerElement( ( int )TerminalSource ) );
            // The channel goes in as a nested message, and the parsing constructor looks it up
            // with GetMessage under LiveVideoTags.ChannelInfoMessage.
            AddMessage( Channel );
        }

        public static VideoStatusMessage Convert( Message message )
        {
            // VideoInfoNotification's getter relies on this null to drop list items that are not
            // status messages.
            if( message.Tag != LiveVideoTags.VideoStatusMessage )
            {
                return null;
            }
            return new VideoStatusMessage( message );
        }
    }
}
