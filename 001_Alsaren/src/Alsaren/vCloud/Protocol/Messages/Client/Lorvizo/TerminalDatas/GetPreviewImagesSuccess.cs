/*
 * Reply that lists preview images, each a PreviewImageMessage nested in a list element under the
 * PreviewImages tag. The building constructor adds each image and then parses the list back. The
 * message constructor, also reached through Convert, runs the same parse on received data.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    internal class GetPreviewImagesSuccess : DictionaryMessage
    {
        public IReadOnlyList<PreviewImageMessage> Images { get; }

        public GetPreviewImagesSuccess(IEnumerable<PreviewImageMessage> images) : base(LorvizoTags.GetPreviewImagesSuccess)
        {
            var listElement = new ListElement();
            foreach (var item in images)
            {
                listElement.AddMessage(item);
            }
            // Each entry goes back through PreviewImageMessage.Convert. An entry whose tag is not
            // PreviewImage therefore appears as null in Images instead of being dropped.
            Images = listElement.Value.Select(PreviewImageMessage.Convert).ToList();

            AddMessage(LorvizoTags.PreviewImages, listElement);
        }

        public GetPreviewImagesSuccess(Message message)
            : base(message)
        {
            Images = GetElement<ListElement>(LorvizoTags.PreviewImages).Value.Select(PreviewImageMessage.Convert).ToList();
        }

        public static GetPreviewImagesSuccess Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetPreviewImagesSuccess)
            {
                return null;
            }
            return new GetPreviewImagesSuccess(message);
        }
    }
}
