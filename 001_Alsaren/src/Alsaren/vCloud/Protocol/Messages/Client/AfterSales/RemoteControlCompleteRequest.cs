/*
 * Carries one terminal id as a string element under the RemoteControlCompleteRequest tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class RemoteControlCompleteRequest : DictionaryMessage
    {
        public string TerminalId { get; }

        public RemoteControlCompleteRequest(string terminalIds)
            : base(AfterSalesTags.RemoteControlCompleteRequest)
        {
            TerminalId = terminalIds;
            // The element is built from the property right after it is set, so the TerminalId
            // element and the TerminalId property hold the same string.
            AddMessage(AfterSalesTags.TerminalId, new StringElement(TerminalId));
        }

        public RemoteControlCompleteRequest(Message message)
            : base(message)
        {
            TerminalId = GetElement<StringElement>(AfterSalesTags.TerminalId).Value;
        }

        /// <summary>
        /// Returns null for other tags. The public message constructor can also be called directly,
        /// and that call does not go through this check.
        /// </summary>
        public static RemoteControlCompleteRequest Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.RemoteControlCompleteRequest)
            {
                return null;
            }


            return new RemoteControlCompleteRequest(message);
        }
    }
}
