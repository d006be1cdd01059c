/*
 * Carries a file token and a terminal id as two string elements under the PushPatchNotification
 * tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class PushPatchNotification : DictionaryMessage
    {
        public string FileToken { get; }
        public string TerminalId { get; }

        public PushPatchNotification(string fileToken, string terminalId)
            : base(AfterSalesTags.PushPatchNotification)
        {
            FileToken = fileToken;
            AddMessage(AfterSalesTags.FileToken, new StringElement(fileToken));
            TerminalId = terminalId;
            AddMessage(AfterSalesTags.TerminalId, new StringElement(terminalId));
        }

        /// <summary>
        /// This reading constructor is public. Convert adds a tag check that a direct call to this
        /// constructor does not make itself.
        /// </summary>
        public PushPatchNotification(Message message)
            : base(message)
        {
            FileToken = GetElement<StringElement>(AfterSalesTags.FileToken).Value;
            TerminalId = GetElement<StringElement>(AfterSalesTags.TerminalId).Value;
        }

        public static PushPatchNotification Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.PushPatchNotification)
            {
                return null;
            }

            return new PushPatchNotification(message);
        }
    }
}
