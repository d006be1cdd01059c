/*
 * Wraps a message together with a TransferToken, carrying the token's Id as a string entry and the
 * message in serialized form under TransferData. Convert decodes a raw buffer in stages and
 * returns null at the first stage that fails. A stage fails on an unparsable buffer, on a tag
 * other than TransferMessage, or on content the private constructor cannot rebuild.
 */
using System;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Network.Leaf;

namespace Alsaren.IUS.Common.Transfer
{

    internal sealed class TransferMessage : DictionaryMessage
    {
        public TransferToken Token { get; }
        public Message Data { get; }

        public TransferMessage(TransferToken token, Message data) : base(SystemTags.TransferMessage)
        {
            Token = token;
            Data = data;

            var tokenMessage = new Message(SystemTags.TransferTokenId, new StringElement(Token.Id));
            AddMessage(tokenMessage);

            var dataBuffer = data.GetBuffer();
            var dataMessage = new Message(SystemTags.TransferData, new BufferElement(dataBuffer));
            AddMessage(dataMessage);
        }

        private TransferMessage(Message message) : base(message)
        {
            var tokenId = this.GetElement<StringElement>(SystemTags.TransferTokenId).Value;
            Token = new TransferToken(tokenId);
            var dataElement = this.GetElement<BufferElement>(SystemTags.TransferData);
            // FromBuffer here is the inherited Message.FromBuffer, which turns the stored binary
            // entry back into the wrapped message.
            Data = FromBuffer(dataElement.Value);
        }

        internal static TransferMessage Convert(IBuffer buffer)
        {
            Message message = null;
            try
            {
                message = FromBuffer(buffer);
            }
            catch (Exception)
            {
                
            }
            if (message != null)
            {
                // A well-formed message with another tag is not an error here; it simply yields
                // null.
                if (message.Tag != SystemTags.TransferMessage) return null;
                TransferMessage result = null;
                try
                {
                    result = new TransferMessage(message);
                }
                catch (Exception)
                {
                }
                return result;
            }
            return null;
        }
    }
}
