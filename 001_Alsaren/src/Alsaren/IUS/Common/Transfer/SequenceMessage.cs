/*
 * Wraps one message as a numbered piece of a sequence, storing Index and Count as integer entries
 * and the wrapped message in serialized form under SequenceData. The private constructor reverses
 * this and decodes Data again with Message.FromBuffer. Convert returns null for a foreign tag or
 * for any failure while reading.
 */
using System;
using Alsaren.IUS.Common.IO;

namespace Alsaren.IUS.Common.Transfer
{
    public sealed class SequenceMessage : DictionaryMessage
    {
        public int Index { get; }
        public int Count { get; }
        public Message Data { get; }

        public SequenceMessage(int index, int count, Message data) : base(SystemTags.SequenceMessage)
        {
            Index = index;
            Count = count;
            Data = data;

            var countMessage = new Message(SystemTags.SequenceCount, new IntegerElement(Count));
            AddMessage(countMessage);

            var indexMessage = new Message(SystemTags.SequenceIndex, new IntegerElement(Index));
            AddMessage(indexMessage);

            // The wrapped message is serialized up front and kept as a Binary element, because a
            // dictionary entry needs an element of its tag's type.
            var dataBuffer = data.GetBuffer();
            var dataMessage = new Message(SystemTags.SequenceData, new BufferElement(dataBuffer));
            AddMessage(dataMessage);
        }

        private SequenceMessage(Message message) : base(message)
        {
            Index = this.GetElement<IntegerElement>(SystemTags.SequenceIndex).Value;
            Count = this.GetElement<IntegerElement>(SystemTags.SequenceCount).Value;
            Data = Message.FromBuffer(this.GetElement<BufferElement>(SystemTags.SequenceData).Value);
        }

        internal static SequenceMessage Convert(Message message)
        {
            SequenceMessage result = null;
            try
            {
                if (message.Tag != SystemTags.SequenceMessage) return null;
                result = new SequenceMessage(message);
            }
            catch (Exception)
            {
                
            }
            return result;
        }
    }
}
