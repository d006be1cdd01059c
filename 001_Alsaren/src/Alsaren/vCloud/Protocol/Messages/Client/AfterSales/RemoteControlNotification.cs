/*
 * Carries a raw parameter byte array and a terminal id under the RemoteControlNotification tag.
 * The bytes travel inside a ByteBuffer wrapped in a BufferElement, and the reading side gets them
 * back through GetBytes.
 */
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class RemoteControlNotification : DictionaryMessage
    {
        public byte[] Parameters { get; }
        public string TerminalId { get; }

        public RemoteControlNotification(byte[] parameters, string terminalId)
            : base(AfterSalesTags.RemoteControlNotification)
        {
            // The property keeps the caller's array reference itself, so later writes to that
            // array show through Parameters.
            Parameters = parameters;
            AddMessage(AfterSalesTags.Parameters, new BufferElement(new ByteBuffer(parameters)));
            TerminalId = terminalId;
            AddMessage(AfterSalesTags.TerminalId, new StringElement(terminalId));
        }

        public RemoteControlNotification(Message message)
            : base(message)
        {
            // On the receiving side, Parameters is the array returned by the buffer's GetBytes,
            // not an array supplied by a caller.
            Parameters = GetElement<BufferElement>(AfterSalesTags.Parameters).Value.GetBytes();
            TerminalId = GetElement<StringElement>(AfterSalesTags.TerminalId).Value;

        }

        public static RemoteControlNotification Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.RemoteControlNotification)
            {
                return null;
            }


            return new RemoteControlNotification(message);
        }
    }
}
