/*
 * Reports a terminal id as a single string element under the TerminalNotFound tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class TerminalNotFoundResult : DictionaryMessage
    {
        public string TerminalId { get; }

        public TerminalNotFoundResult(string terminalId) : base(AfterSalesTags.TerminalNotFound)
        {
            TerminalId = terminalId;
            AddMessage(AfterSalesTags.TerminalId, new StringElement(terminalId));
        }

        /// <summary>
        /// Public, so it can be called directly. Convert adds the TerminalNotFound tag check and
        /// returns null when that check fails.
        /// </summary>
        public TerminalNotFoundResult(Message message) : base(message)
        {
            TerminalId = GetElement<StringElement>(AfterSalesTags.TerminalId).Value;
        }

        public static TerminalNotFoundResult Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.TerminalNotFound)
            {
                return null;
            }


            return new TerminalNotFoundResult(message);
        }
    }
}
