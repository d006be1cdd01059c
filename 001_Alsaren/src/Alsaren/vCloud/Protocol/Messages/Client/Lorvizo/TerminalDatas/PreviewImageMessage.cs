/*
 * One preview image entry that pairs a terminal data id with a file token, both stored as strings
 * under TerminalDataId and PreviewImageFileToken. It is nested in GetPreviewImagesSuccess lists,
 * whose parsing calls Convert for each entry. Convert returns null for any tag other than
 * PreviewImage; otherwise the private constructor reads both strings back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    internal class PreviewImageMessage : DictionaryMessage
    {
        public string TerminalDataId { get; }
        public string FileToken { get; }

        public PreviewImageMessage(string terminalDataId, string fileToken) : base(LorvizoTags.PreviewImage)
        {
            TerminalDataId = terminalDataId;
            FileToken = fileToken;
            AddMessage(LorvizoTags.TerminalDataId, new StringElement(terminalDataId));
            AddMessage(LorvizoTags.PreviewImageFileToken, new StringElement(fileToken));
        }

        private PreviewImageMessage(Message message) : base(message)
        {
            TerminalDataId = GetElement<StringElement>(LorvizoTags.TerminalDataId).Value;
            FileToken = GetElement<StringElement>(LorvizoTags.PreviewImageFileToken).Value;
        }

        public static PreviewImageMessage Convert(Message message)
        {
            if (message.Tag != LorvizoTags.PreviewImage)
            {
                return null;
            }
            return new PreviewImageMessage(message);
        }
    }
}
