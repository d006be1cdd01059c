/*
 * Request for the preview images of a set of terminal data ids within one terminal record. The
 * sending constructor writes the ids as a list element of TerminalDataId string entries, plus the
 * record id as a TerminalRecordId string. The protected constructor, reached through Convert,
 * reads the same two tags back. Convert returns null for any other tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    internal class GetPreviewImagesRequest : DictionaryMessage
    {
        public IReadOnlyList<string> TerminalDataIds { get; }
        public string TerminalRecordId { get; }

        public GetPreviewImagesRequest(IEnumerable<string> terminalDataIds, string terminalRecordId)
            : base(LorvizoTags.GetPreviewImages)
        {
            var listElement = new ListElement();
            // terminalDataIds must not be null, because foreach over null throws. An empty
            // sequence gives an empty list element and an empty TerminalDataIds.
            foreach (var id in terminalDataIds)
            {
                listElement.AddMessage(LorvizoTags.TerminalDataId, new StringElement(id));
            }
            // The ids are read back out of the list just built, so the property matches what was
            // added. For input a, b it holds a, b.
            TerminalDataIds = listElement.Value.Select(x => ((StringElement)x.Element).Value).ToList();

            TerminalRecordId = terminalRecordId;
            AddMessage(LorvizoTags.TerminalDataIds, listElement);
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(terminalRecordId));
        }

        protected GetPreviewImagesRequest(Message message) : base(message)
        {
            TerminalDataIds = GetElement<ListElement>(LorvizoTags.TerminalDataIds).Value.Select(x => ((StringElement)x.Element).Value).ToList();
            TerminalRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
        }

        public static GetPreviewImagesRequest Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetPreviewImages)
            {
                return null;
            }
            return new GetPreviewImagesRequest(message);
        }

    }
}
