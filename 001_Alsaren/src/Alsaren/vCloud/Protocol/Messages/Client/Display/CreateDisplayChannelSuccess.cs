/*
 * Answers a successful channel creation with the channel id, the number of images and a buffer of
 * basic data. The building constructor writes a string, an integer and a buffer element. The
 * public parsing constructor reads them back, with BasicData returned as an IBuffer rather than
 * bytes. Convert parses only messages tagged CreateDisplayChannelSuccess.
 */
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Display
{
    public class CreateDisplayChannelSuccess : DictionaryMessage
    {
        public CreateDisplayChannelSuccess( string channelId, IBuffer basicData, int imageCount ) : base( DisplayTags.CreateDisplayChannelSuccess )
        {
            ChannelId = channelId;
            // BasicData holds the same IBuffer instance the caller passed in.
            BasicData = basicData;
            ImageCount = imageCount;

            AddMessage( DisplayTags.DisplayChannelId, new StringElement( channelId ) );
            AddMessage( DisplayTags.ImageCount, new IntegerElement( imageCount ) );
            AddMessage( DisplayTags.BasicData, new BufferElement( basicData ) );
        }

        /// <summary>
        /// Public, so code can build this from any Message directly, skipping the tag check that
        /// Convert makes.
        /// </summary>
        public CreateDisplayChannelSuccess( Message message ) : base( message )
        {
            ChannelId = GetElement<StringElement>( DisplayTags.DisplayChannelId ).Value;
            ImageCount = GetElement<IntegerElement>( DisplayTags.ImageCount ).Value;
            BasicData = GetElement<BufferElement>( DisplayTags.BasicData ).Value;
        }

        public string ChannelId { get; }

        public IBuffer BasicData { get; }

        public int ImageCount { get; }

        public static CreateDisplayChannelSuccess Convert( Message message )
        {
            if( message.Tag == DisplayTags.CreateDisplayChannelSuccess )
            {
                return new CreateDisplayChannelSuccess( message );
            }
            return null;
        }
    }
}
