/*
 * Pairs a user id with a raw byte payload in one request message. The bytes are wrapped in a
 * ByteBuffer under the Parameters tag and the id sits under the UserId tag. The message
 * constructor reads both back by those tags.
 */
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class FromTerminalRequest : DictionaryMessage
    {
        public byte[] Parameters { get; }

        public string UserId { get; }

        public FromTerminalRequest(string userId, byte[] parameters)
            : base(AfterSalesTags.FromTerminalRequest)
        {
            // Parameters holds the caller's array itself, not a copy.
            this.Parameters = parameters;
            this.AddMessage(AfterSalesTags.Parameters, (IElement)new BufferElement(new ByteBuffer(parameters)));
            this.UserId = userId;
            this.AddMessage(AfterSalesTags.UserId, (IElement)new StringElement(userId));
        }

        public FromTerminalRequest(Message message)
            : base(message)
        {
            this.Parameters = this.GetElement<BufferElement>(AfterSalesTags.Parameters).Value.GetBytes();
            this.UserId = this.GetElement<StringElement>(AfterSalesTags.UserId).Value;
        }

        public static FromTerminalRequest Convert(Message message)
        {
            // Null for other tags.
            return message.Tag != AfterSalesTags.FromTerminalRequest ? null : new FromTerminalRequest(message);
        }
    }
}
