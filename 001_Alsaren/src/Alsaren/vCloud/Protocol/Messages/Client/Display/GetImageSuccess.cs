/*
 * Returns one requested image as its index plus raw bytes. The building constructor wraps the
 * bytes in a ByteBuffer inside a BufferElement under the Image tag. The public parsing constructor
 * reads them back as a byte array through GetBytes. Convert parses only messages tagged
 * GetImageSuccess.
 */
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Display
{
    public class GetImageSuccess : DictionaryMessage
    {
        public GetImageSuccess( int imageIndex, byte[] imageData ) : base( DisplayTags.GetImageSuccess )
        {
            ImageIndex = imageIndex;

            AddMessage( DisplayTags.ImageIndex, new IntegerElement( imageIndex ) );

            // The image bytes travel as a buffer element, so the receiver gets them back from
            // GetBytes on the parsed buffer.
            var buffer = new ByteBuffer( imageData );
            AddMessage( DisplayTags.Image, new BufferElement( buffer ) );
        }

        public GetImageSuccess( Message message ) : base( message )
        {
            ImageData = GetElement<BufferElement>( DisplayTags.Image ).Value.GetBytes();
            ImageIndex = GetElement<IntegerElement>( DisplayTags.ImageIndex ).Value;
        }

        public byte[] ImageData { get; }

        public int ImageIndex { get; }

        /// <summary>
        /// GetImagesSuccess passes this method to Select, so a list item with another tag becomes a
        /// null entry there.
        /// </summary>
        public static GetImageSuccess Convert( Message message ) { return message.Tag == DisplayTags.GetImageSuccess ? new GetImageSuccess( message ) : null; }
    }
}
