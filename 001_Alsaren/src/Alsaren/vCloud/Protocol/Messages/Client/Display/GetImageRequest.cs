/*
 * Asks for one image of a display channel by channel id and image index. It is sent alone or
 * nested as an item inside GetImagesRequest. Both constructors use the DisplayChannelId and
 * ImageIndex tags, and Convert returns null for any tag other than GetImage.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Display
{
    public class GetImageRequest : DictionaryMessage
    {
        public GetImageRequest( string channelId, int imageIndex ) : base( DisplayTags.GetImage )
        {
            ChannelId = channelId;
            ImageIndex = imageIndex;

            AddMessage( DisplayTags.DisplayChannelId, new StringElement( channelId ) );
            AddMessage( DisplayTags.ImageIndex, new IntegerElement( imageIndex ) );
        }

        private GetImageRequest( Message message ) : base( message )
        {
            ChannelId = GetElement<StringElement>( DisplayTags.DisplayChannelId ).Value;
            ImageIndex = GetElement<IntegerElement>( DisplayTags.ImageIndex ).Value;
        }

        public string ChannelId { get; }

        public int ImageIndex { get; }

        public static GetImageRequest Convert( Message message )
        {
            // GetImagesRequest passes this method to Select, so a list item with another tag
            // becomes a null entry there.
            return message.Tag == DisplayTags.GetImage ? new GetImageRequest( message ) : null;
        }
    }
}
