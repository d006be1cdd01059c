/*
 * Requests a display channel for a file, carrying a VidType data type and a file token. The enum
 * is written as an integer element and cast back to VidType when parsing. The token travels as a
 * string. Convert parses only messages tagged CreateDisplayChannel and returns null for others.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Display
{
    public class CreateDisplayChannelRequest : DictionaryMessage
    {
        public CreateDisplayChannelRequest( VidType dataType, string token ) : base( DisplayTags.CreateDisplayChannel )
        {
            DataType = dataType;
            FileToken = token;

            // The enum travels as its underlying int, and any int read back casts to VidType
            // without error, even one that matches no named member.
            AddMessage( DisplayTags.DataType, new IntegerElement( (int)dataType ) );
            AddMessage( DisplayTags.FileToken, new StringElement( token ) );
        }

        protected CreateDisplayChannelRequest( Message message ) : base( message )
        {
            // The cast mirrors the int written by the building constructor, so both sides must use
            // the same VidType values.
            DataType = (VidType)GetElement<IntegerElement>( DisplayTags.DataType ).Value;
            FileToken = GetElement<StringElement>( DisplayTags.FileToken ).Value;
        }

        public string FileToken { get; }
        public VidType DataType { get; }

        public static CreateDisplayChannelRequest Convert( Message message )
        {
            if( message.Tag == DisplayTags.CreateDisplayChannel )
            {
                return new CreateDisplayChannelRequest( message );
            }

            return null;
        }
    }
}
