/*
 * Batches several GetImageSuccess replies into one message under the Images tag. Each reply is
 * nested whole as a list item. Images is rebuilt from that list through GetImageSuccess.Convert,
 * both when building and when parsing. Convert parses only messages tagged GetImagesSuccess.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Display
{
    public class GetImagesSuccess : DictionaryMessage
    {
        public GetImagesSuccess( IEnumerable<GetImageSuccess> images ) : base( DisplayTags.GetImagesSuccess )
        {
            var imagesElement = new ListElement();
            foreach( var image in images )
            {
                imagesElement.AddMessage( image );
            }
            // Taken from the list element rather than from the input, so Images has the same shape
            // as it would on a parsed message.
            Images = imagesElement.Value.Select( GetImageSuccess.Convert ).ToList();

            AddMessage( DisplayTags.Images, imagesElement );
        }

        public GetImagesSuccess( Message message ) : base( message )
        {
            // Converted once here and stored; an item whose tag is not GetImageSuccess becomes a
            // null entry.
            Images = GetElement<ListElement>( DisplayTags.Images ).Value.Select( GetImageSuccess.Convert ).ToList();
        }

        public IReadOnlyList<GetImageSuccess> Images { get; }

        public static GetImagesSuccess Convert( Message message ) { return message.Tag == DisplayTags.GetImagesSuccess ? new GetImagesSuccess( message ) : null; }
    }
}
