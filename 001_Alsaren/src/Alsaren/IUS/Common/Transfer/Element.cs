/*
 * Defines the typed values that travel inside messages and how each one turns itself into a
 * buffer. Every element yields a two-part CompositBuffer: the 4-byte TransferType code, then a
 * value buffer produced by the subclass. Scalars are encoded with BitConverter, so byte order
 * follows the machine's endianness. Strings use UTF-8, binary data passes through as it is, and
 * list and dictionary elements nest one serialized Message per entry. Message reads these same
 * two-part shapes back when it rebuilds elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.IO;

namespace Alsaren.IUS.Common.Transfer
{
    /// <summary>
    /// Base for all elements. TransferType is fixed at construction and must match the tag a
    /// Message pairs it with, while Value stays settable so readers can fill in a placeholder after
    /// creating it.
    /// </summary>
    public abstract class Element<T> : IElement
    {
        public TransferType TransferType { get; }

        public T Value { get; set; }

        protected Element(TransferType transferType, T value)
        {
            TransferType = transferType;
            Value = value;
        }

        public IBuffer GetBuffer()
        {
            // The type code goes first so a reader can choose how to decode the value part; the
            // enum is cast to int, which gives four bytes.
            var typeBuffer = new ByteBuffer(BitConverter.GetBytes((int)TransferType));
            var valueBuffer = GetValueBuffer();
            var buffer = new CompositBuffer();
            buffer.Add(typeBuffer);
            buffer.Add(valueBuffer);
            return buffer;
        }

        protected abstract IBuffer GetValueBuffer();

        public override string ToString()
        {
            return string.Format("<Element type=\"{0}\" value=\"{1}\"/>", TransferType, Value);
        }
    }

    public class EmptyElement : Element<object>
    {
        public EmptyElement() : base(TransferType.Empty, null)
        {
        }

        /// <summary>
        /// An empty element has a zero-length value part, and the reader rejects any other size for
        /// this type.
        /// </summary>
        protected override IBuffer GetValueBuffer()
        {
            return new ByteBuffer(new byte[0]);
        }
    }

    public class IntegerElement : Element<int>
    {
        public IntegerElement(int value) : base(TransferType.Integer, value)
        {
        }

        protected override IBuffer GetValueBuffer()
        {
            // Fixed widths: int and float give 4 bytes, long and double 8, bool 1.
            return new ByteBuffer(BitConverter.GetBytes(Value));
        }
    }

    public class LongElement : Element<long>
    {
        public LongElement(long value) : base(TransferType.Long, value)
        {
        }

        protected override IBuffer GetValueBuffer()
        {
            return new ByteBuffer(BitConverter.GetBytes(Value));
        }
    }

    public class FloatElement : Element<float>
    {
        public FloatElement(float value) : base(TransferType.Float, value)
        {
        }

        protected override IBuffer GetValueBuffer()
        {
            return new ByteBuffer(BitConverter.GetBytes(Value));
        }
    }

    public class DoubleElement : Element<double>
    {
        public DoubleElement(double value) : base(TransferType.Double, value)
        {
        }

        protected override IBuffer GetValueBuffer()
        {
            return new ByteBuffer(BitConverter.GetBytes(Value));
        }
    }

    public class BoolElement : Element<bool>
    {
        public BoolElement(bool value) : base(TransferType.Bool, value)
        {
        }

        protected override IBuffer GetValueBuffer()
        {
            return new ByteBuffer(BitConverter.GetBytes(Value));
        }
    }

    public class StringElement : Element<string>
    {
        public StringElement(string value) : base(TransferType.String, value)
        {
        }

        protected override IBuffer GetValueBuffer()
        {
            // A null string is replaced in Value itself before encoding, so serializing changes
            // the element; the reader therefore gets an empty string, never null.
            if (Value == null) Value = string.Empty;
            return new ByteBuffer(Encoding.UTF8.GetBytes(Value));
        }
    }

    public class DateTimeElement : Element<DateTime>
    {
        public DateTimeElement(DateTime value) : base(TransferType.DateTime, value)
        {
        }

        protected override IBuffer GetValueBuffer()
        {
            // Only the Ticks count is written, as 8 bytes; the DateTimeKind is not part of it.
            return new ByteBuffer(BitConverter.GetBytes(Value.Ticks));
        }
    }

    public class BufferElement : Element<IBuffer>
    {
        public BufferElement(IBuffer value) : base(TransferType.Binary, value)
        {
        }

        protected override IBuffer GetValueBuffer()
        {
            // The held buffer itself is returned, so later changes to it show up in the serialized
            // form.
            return Value;
        }
    }

    /// <summary>
    /// Ordered collection of messages. Duplicates and mixed tags are allowed, and the order is kept
    /// in the value buffer.
    /// </summary>
    public class ListElement : Element<List<Message>>
    {
        public ListElement() : base(TransferType.List, new List<Message>())
        {
        }

        public void AddMessage(Message message)
        {
            Value.Add(message);
        }

        public void AddMessage(MessageTag tag, IElement element)
        {
            var message = new Message(tag, element);
            AddMessage(message);
        }

        public void RemoveMessage(Message message)
        {
            // Removal does nothing when the message is absent.
            var find = Value.FirstOrDefault(x => x == message);
            if (find != null) Value.Remove(message);
        }

        protected override IBuffer GetValueBuffer()
        {
            // Each entry contributes one complete message buffer, so an empty list serializes to a
            // composite with no parts.
            var buffer = new CompositBuffer();
            foreach (var message in Value)
            {
                buffer.Add(message.GetBuffer());
            }
            return buffer;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine(string.Format("<Element type=\"{0}\" count=\"{1}\">", TransferType, Value.Count));
            foreach (var message in Value)
            {
                builder.AppendLine(string.Format("{0}", message));
            }
            builder.AppendLine("</Element>");
            return builder.ToString();
        }
    }

    /// <summary>
    /// Keyed by message tag, so each tag appears at most once; tag equality uses Id and
    /// TransferType.
    /// </summary>
    public class DictionaryElement : Element<Dictionary<MessageTag, Message>>
    {
        public DictionaryElement() : base(TransferType.Dictionary, new Dictionary<MessageTag, Message>())
        {
        }

        public void AddMessage(Message message)
        {
            // A second message with an equal tag throws ArgumentException instead of replacing the
            // first. The reader also adds through here when rebuilding dictionaries, so duplicated
            // tags in incoming data fail as well.
            if (Value.ContainsKey(message.Tag)) throw new ArgumentException("Key already exists.");
            Value.Add(message.Tag, message);
        }

        public void AddMessage(MessageTag tag, IElement element)
        {
            var message = new Message(tag, element);
            AddMessage(message);
        }

        public void RemoveMessage(MessageTag tag)
        {
            // Removing an absent tag does nothing.
            if (Value.ContainsKey(tag)) Value.Remove(tag);
        }

        protected override IBuffer GetValueBuffer()
        {
            var buffer = new CompositBuffer();
            foreach (var message in Value.Values)
            {
                buffer.Add(message.GetBuffer());
            }
            return buffer;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine(string.Format("<Element type=\"{0}\" count=\"{1}\">", TransferType, Value.Count));
            foreach (var message in Value)
            {
                builder.AppendLine(string.Format("{0}", message));
            }
            builder.AppendLine("</Element>");
            return builder.ToString();
        }
    }
}
