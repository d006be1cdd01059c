/*
 * Batches several GetImageRequest messages for one display channel. Each request is nested whole
 * as an item in a ListElement under the Requests tag. Requests is rebuilt from that list through
 * GetImageRequest.Convert, both when building and when parsing, so both paths expose the same
 * typed view. Convert parses only messages tagged GetImages.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Display
{
    public class GetImagesRequest : DictionaryMessage
    {
        public GetImagesRequest( string channelId, IEnumerable<GetImageRequest> requests ) : base( DisplayTags.GetImages )
        {
            ChannelId = channelId;
            var requestsElement = new ListElement();
            foreach( var request in requests )
            {
                requestsElement.AddMessage( request );
            }
            // Requests is filled from the list element just built rather than from the input
            // sequence, so it matches what a receiver will parse. With two input requests, for
            // example, it holds two converted items in input order.
            Requests = requestsElement.Value.Select( GetImageRequest.Convert ).ToList();
            AddMessage( DisplayTags.DisplayChannelId, new StringElement( channelId ) );
            AddMessage( DisplayTags.Requests, requestsElement );
        }

        protected GetImagesRequest( Message message ) : base( message )
        {
            ChannelId = GetElement<StringElement>( DisplayTags.DisplayChannelId ).Value;
            // Converted once here and stored, so later reads of Requests do no more conversion. A
            // nested item whose tag is not GetImage shows up as null.
            Requests = GetElement<ListElement>( DisplayTags.Requests ).Value.Select( GetImageRequest.Convert ).ToList();
        }

        public string ChannelId { get; }

        public IReadOnlyList<GetImageRequest> Requests { get; }

        public static GetImagesRequest Convert( Message message ) { return message.Tag == DisplayTags.GetImages ? new GetImagesRequest( message ) : null; }
    }
}
