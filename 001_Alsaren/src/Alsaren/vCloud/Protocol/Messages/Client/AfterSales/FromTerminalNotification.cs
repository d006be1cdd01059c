/*
 * Wraps a raw byte payload in a notification message. The bytes are sent inside a ByteBuffer under
 * the Parameters tag and are taken back out with GetBytes when a received message is converted.
 */
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class FromTerminalNotification : DictionaryMessage
    {
        public byte[] Parameters { get; }

        public FromTerminalNotification(byte[] parameters)
            : base(AfterSalesTags.FromTerminalNotification)
        {
            // Parameters holds the caller's own array, not a copy.
            this.Parameters = parameters;
            this.AddMessage(AfterSalesTags.Parameters, (IElement)new BufferElement(new ByteBuffer(parameters)));
        }

        public FromTerminalNotification(Message message)
            : base(message)
        {
            this.Parameters = this.GetElement<BufferElement>(AfterSalesTags.Parameters).Value.GetBytes();
        }

        public static FromTerminalNotification Convert(Message message)
        {
            return message.Tag != AfterSalesTags.FromTerminalNotification ? null : new FromTerminalNotification(message);
        }
    }
}
