/*
 * Pairs a registered tag with an element and converts between that pair and its nested buffer
 * form. GetBuffer builds a two-part composite of tag buffer and element buffer. FromBuffer walks
 * the same shape back: it resolves the tag against the MessageTag registry, then dispatches on the
 * element's type code to a per-type reader. List and dictionary payloads recurse through
 * ReadMessage for every child. Any mismatch in shape, size or lookup throws, so tags must be
 * registered before data is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.IO;

namespace Alsaren.IUS.Common.Transfer
{
    public class Message
    {
        /// <summary>
        /// Expected sub-buffer counts for the composite shapes that a message, a tag and an element
        /// are written in; readers reject any other count.
        /// </summary>
        private const int MessageBuffers = 2;
        private const int TagBuffers = 2;
        private const int ElementBuffers = 2;

        public MessageTag Tag { get; }

        public IElement Element { get; }

        public Message(MessageTag tag, IElement element)
        {
            // The tag fixes the element type; for example, an Integer tag only accepts an
            // IntegerElement. A mismatch throws, so a message never carries a value its tag does
            // not describe.
            if (tag.TransferType != element.TransferType) throw new InvalidOperationException(string.Format("Tag transfer type and element transfer type are not matched. Tag:{0}", tag));

            Tag = tag;
            Element = element;
        }

        /// <summary>
        /// Lets subclasses reinterpret an existing message, sharing its tag and element objects
        /// rather than copying them.
        /// </summary>
        protected Message(Message message)
        {
            Tag = message.Tag;
            Element = message.Element;
        }

        public virtual IBuffer GetBuffer()
        {
            var tagBuffer = Tag.GetBuffer();
            var elementBuffer = Element.GetBuffer();
            var buffer = new CompositBuffer();
            buffer.Add(tagBuffer);
            buffer.Add(elementBuffer);
            return buffer;
        }

        /// <summary>
        /// Expects the composite from GetBuffer, with the tag in part 0 and the element in part 1.
        /// A flat ByteBuffer, or a composite with another part count, throws
        /// InvalidOperationException.
        /// </summary>
        private static Message ReadMessage(IBuffer buffer)
        {
            var compositBuffer = buffer as CompositBuffer;
            if (compositBuffer == null || compositBuffer.Buffers.Length != MessageBuffers) throw new InvalidOperationException("Read message error.");
            var tag = CreateTag(compositBuffer.Buffers[0]);
            var element = CreateElement(compositBuffer.Buffers[1]);
            return new Message(tag, element);
        }

        private static MessageTag CreateTag(IBuffer buffer)
        {
            var compositBuffer = buffer as CompositBuffer;
            if (compositBuffer == null || compositBuffer.Buffers.Length != TagBuffers) throw new InvalidOperationException("Read tag error.");
            // Both fields are read with BitConverter from offset 0, so a part shorter than 4 bytes
            // throws and any extra bytes are ignored.
            var id = BitConverter.ToInt32(compositBuffer.Buffers[0].GetBytes(), 0);
            var type = (TransferType)BitConverter.ToInt32(compositBuffer.Buffers[1].GetBytes(), 0);

            // Only the Id selects the tag. The decoded type is then checked against the registered
            // tag, so a reused Id with another type is rejected.
            var tag = MessageTag.GetRegisteredTag(id);
            // GetRegisteredTag returns null for an unknown Id, and == treats null and default as
            // equal, so unregistered Ids end up here.
            if (tag == default(MessageTag)) throw new InvalidOperationException(string.Format("Can not get tag, tagId : {0}", id));
            if (tag.TransferType != type) throw new InvalidOperationException(string.Format("Tag transferType not matched. tag id:{0}, tag type:{1}, type:{2}", tag.Description, tag.TransferType, type));

            return tag;
        }

        private static IElement CreateElement(IBuffer buffer)
        {
            var compositBuffer = buffer as CompositBuffer;
            if (compositBuffer == null || compositBuffer.Buffers.Length != ElementBuffers) throw new InvalidOperationException("Read element error.");
            // Part 0 holds the 4-byte type code written by Element.GetBuffer; part 1 is the raw
            // value buffer handed to the typed reader.
            var type = (TransferType)BitConverter.ToInt32(compositBuffer.Buffers[0].GetBytes(), 0);
            return CreateElement(type, compositBuffer.Buffers[1]);
        }

        private static IElement CreateElement(TransferType transferType, IBuffer buffer)
        {
            IElement element = null;
            switch (transferType)
            {
                case TransferType.Empty:
                    element = CreateEmptyElement(buffer);
                    break;
                case TransferType.Integer:
                    element = CreateInegerElement(buffer);
                    break;
                case TransferType.Long:
                    element = CreateLongElement(buffer);
                    break;
                case TransferType.Float:
                    element = CreateFloatElement(buffer);
                    break;
                case TransferType.Double:
                    element = CreateDoubleElement(buffer);
                    break;
                case TransferType.Bool:
                    element = CreateBoolElement(buffer);
                    break;
                case TransferType.DateTime:
                    element = CreateDateTimeElement(buffer);
                    break;
                case TransferType.String:
                    element = CreateStringElement(buffer);
                    break;
                case TransferType.Binary:
                    element = CreateBufferElement(buffer);
                    break;
                case TransferType.List:
                    element = CreateListElement(buffer);
                    break;
                case TransferType.Dictionary:
                    element = CreateDictionaryElement(buffer);
                    break;
            }

            // A type code outside the handled cases leaves element null, so unknown codes fail
            // here rather than returning null.
            if (element == null) throw new InvalidOperationException("Create element error");
            return element;
        }

        private static IElement CreateEmptyElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            // Any nonempty payload is rejected because an EmptyElement always writes zero bytes.
            if (buffer.Size != 0) throw new InvalidCastException("Buffer is not empty, element may not be the EmptyElement.");
            return new EmptyElement();
        }

        private static IElement CreateInegerElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            // The reader creates a placeholder element and then overwrites Value; the same pattern
            // is used for every scalar type below.
            var element = new IntegerElement(0);
            var value = BitConverter.ToInt32(buffer.GetBytes(), 0);
            element.Value = value;
            return element;
        }

        private static IElement CreateLongElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            var element = new LongElement(0);
            var value = BitConverter.ToInt64(buffer.GetBytes(), 0);
            element.Value = value;
            return element;
        }

        private static IElement CreateFloatElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            var element = new FloatElement(0);
            var value = BitConverter.ToSingle(buffer.GetBytes(), 0);
            element.Value = value;
            return element;
        }

        private static IElement CreateDoubleElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            var element = new DoubleElement(0);
            var value = BitConverter.ToDouble(buffer.GetBytes(), 0);
            element.Value = value;
            return element;
        }

        private static IElement CreateBoolElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            var element = new BoolElement(false);
            // BitConverter.ToBoolean reads only the first byte and treats any nonzero value as
            // true.
            var value = BitConverter.ToBoolean(buffer.GetBytes(), 0);
            element.Value = value;
            return element;
        }

        private static IElement CreateDateTimeElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            var element = new DateTimeElement(DateTime.Now);
            var ticks = BitConverter.ToInt64(buffer.GetBytes(), 0);
            element.Value = DateTime.FromBinary(ticks);
            return element;
        }

        private static IElement CreateStringElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            var element = new StringElement(string.Empty);
            var bytes = buffer.GetBytes();
            // An empty payload decodes to an empty string.
            var value = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            element.Value = value;
            return element;
        }

        private static IElement CreateBufferElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            // The incoming buffer is wrapped directly, so a nested message keeps its composite
            // form and FromBuffer can decode it later.
            var element = new BufferElement(buffer);
            return element;
        }

        private static IElement CreateListElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            var compositBuffer = buffer as CompositBuffer;
            if (compositBuffer == null) throw new InvalidOperationException("Read list element error.");

            // Every part must itself be a full two-part message; one bad child throws and aborts
            // the whole list.
            var messages = compositBuffer.Buffers.Select(ReadMessage).ToList();

            var element = new ListElement();
            foreach (var message in messages)
            {
                element.AddMessage(message);
            }
            return element;
        }

        private static IElement CreateDictionaryElement(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            var compositBuffer = buffer as CompositBuffer;
            if (compositBuffer == null) throw new InvalidOperationException("Read dictionary element error.");

            // Children are read as in the list case, and AddMessage then throws ArgumentException
            // if two children share a tag.
            var messages = compositBuffer.Buffers.Select(ReadMessage).ToList();

            var element = new DictionaryElement();
            foreach (var message in messages)
            {
                element.AddMessage(message);
            }

            return element;
        }

        /// <summary>
        /// Entry point for decoding. Null is rejected up front, and every other failure surfaces as
        /// an exception from the readers below rather than as a null result.
        /// </summary>
        public static Message FromBuffer(IBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            return ReadMessage(buffer);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine(string.Format("<Message tag=\"{0}\">", Tag));
            builder.AppendLine(string.Format("{0}", Element));
            builder.AppendLine("</Message>");
            return builder.ToString();
        }
    }
}
