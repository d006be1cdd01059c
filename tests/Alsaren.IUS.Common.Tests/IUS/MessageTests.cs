/*
 * Checks message encoding end to end: messages built from registered tags and typed elements are
 * turned into a buffer, written and read back through AsyncBufferWriter and AsyncBufferReader over
 * memory streams, and decoded with Message.FromBuffer. The tests cover a dictionary holding each
 * element type plus a nested list, the rejection of unregistered tags and of elements whose type
 * differs from the tag's, a hash check failing on altered bytes, and a multi-megabyte binary saved
 * back whole.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Transfer;
using Alsaren.IUS.Common.Utilities;
using Xunit;

namespace Alsaren.IUS.Common.Tests.IUS
{
    public class MessageTests
    {
        /// <summary>
        /// Each tag fixes the TransferType its element must have; building a message with another
        /// element type throws, as the rejection test shows.
        /// </summary>
        private static readonly MessageTag Record = Tag(0x70000201, "Record", TransferType.Dictionary);
        private static readonly MessageTag Name = Tag(0x70000202, "Name", TransferType.String);
        private static readonly MessageTag Age = Tag(0x70000203, "Age", TransferType.Integer);
        private static readonly MessageTag Size = Tag(0x70000204, "Size", TransferType.Long);
        private static readonly MessageTag Born = Tag(0x70000205, "Born", TransferType.DateTime);
        private static readonly MessageTag Photo = Tag(0x70000206, "Photo", TransferType.Binary);
        private static readonly MessageTag Items = Tag(0x70000207, "Items", TransferType.List);
        private static readonly MessageTag Done = Tag(0x70000208, "Done", TransferType.Bool);
        private static readonly MessageTag Ratio = Tag(0x70000209, "Ratio", TransferType.Double);

        private static MessageTag Tag(int id, string name, TransferType type)
        {
            var tag = new MessageTag(id, name, type);
            MessageTag.RegisterTag(tag);
            return tag;
        }

        /// <summary>
        /// Simulates a transfer: the optional damage callback edits the written bytes before they
        /// are read back, so checks on the reading side see the change.
        /// </summary>
        private static IBuffer OverTheWire(IBuffer buffer, Action<byte[]> damage = null)
        {
            var stream = new MemoryStream();
            new AsyncBufferWriter(stream).WriteBufferAsync(buffer).GetAwaiter().GetResult();
            var bytes = stream.ToArray();
            damage?.Invoke(bytes);
            return new AsyncBufferReader(new MemoryStream(bytes)).ReadBufferAsync().GetAwaiter().GetResult();
        }

        [Fact]
        public void DictionaryMessageIsDecodedBackThroughItsTags()
        {
            // The DateTime has no Kind given; it must compare equal after the round trip.
            var born = new DateTime(2020, 5, 6, 7, 8, 9);
            var message = new DictionaryMessage(Record);
            message.AddMessage(Name, new StringElement("Ann"));
            message.AddMessage(Age, new IntegerElement(42));
            // 1L << 40 is 1,099,511,627,776, beyond the int range, so the whole 64-bit value must
            // survive.
            message.AddMessage(Size, new LongElement(1L << 40));
            message.AddMessage(Born, new DateTimeElement(born));
            message.AddMessage(Photo, new BufferElement(new ByteBuffer(new byte[] { 1, 2, 3 })));
            message.AddMessage(Done, new BoolElement(true));
            message.AddMessage(Ratio, new DoubleElement(0.25));
            // The list holds two entries under the same Age tag, and the decoded list must give
            // them back as 1 then 2.
            var items = new ListElement();
            items.AddMessage(Age, new IntegerElement(1));
            items.AddMessage(Age, new IntegerElement(2));
            message.AddMessage(Items, items);

            // The decoded plain Message is wrapped in a DictionaryMessage to read its entries by
            // tag.
            var decoded = new DictionaryMessage(Message.FromBuffer(OverTheWire(message.GetBuffer())));

            Assert.Equal(Record, decoded.Tag);
            Assert.Equal("Ann", decoded.GetElement<StringElement>(Name).Value);
            Assert.Equal(42, decoded.GetElement<IntegerElement>(Age).Value);
            Assert.Equal(1L << 40, decoded.GetElement<LongElement>(Size).Value);
            Assert.Equal(born, decoded.GetElement<DateTimeElement>(Born).Value);
            Assert.Equal(new byte[] { 1, 2, 3 }, decoded.GetElement<BufferElement>(Photo).Value.GetBytes());
            Assert.True(decoded.GetElement<BoolElement>(Done).Value);
            Assert.Equal(0.25, decoded.GetElement<DoubleElement>(Ratio).Value);
            // The nested list is wrapped in a ListMessage, whose GetElement returns every element
            // stored under Age.
            var list = new ListMessage(decoded.GetMessage(Items)).GetElement<IntegerElement>(Age);
            Assert.Equal(new[] { 1, 2 }, list.Select(x => x.Value));
        }

        [Fact]
        public void UnregisteredOrMistypedTagsAreRejected()
        {
            // Building a message with an unregistered tag succeeds; encoding it and decoding it
            // back throws InvalidOperationException.
            var unknown = new Message(new MessageTag(0x700002FF, "Unknown", TransferType.String), new StringElement("x"));
            Assert.Throws<InvalidOperationException>(() => Message.FromBuffer(unknown.GetBuffer()));
            // Name is String-typed, so an IntegerElement is refused as soon as the message is
            // built.
            Assert.Throws<InvalidOperationException>(() => new Message(Name, new IntegerElement(1)));
            // Asking an empty dictionary for a tag throws rather than returning null.
            Assert.Throws<InvalidOperationException>(() => new DictionaryMessage(Record).GetElement<StringElement>(Name));
        }

        [Fact]
        public void DamagedBytesFailTheHashCheck()
        {
            var message = new Message(Name, new StringElement("hello"));
            Assert.Throws<ErrorDataException>(() =>
                OverTheWire(message.GetBuffer(), bytes => bytes[Array.IndexOf(bytes, (byte)'h')] = (byte)'j'));
        }

        [Fact]
        public void LargeBinaryIsReceivedInBlocksAndSavedWhole()
        {
            // 5 MiB of 'a' plus "end" gives 5,242,883 bytes; the tail shows the last part of the
            // data arrives too.
            var data = Encoding.ASCII.GetBytes(new string('a', 5 * 1024 * 1024) + "end");
            var message = Message.FromBuffer(OverTheWire(new Message(Photo, new BufferElement(new ByteBuffer(data))).GetBuffer()));
            var saved = new MemoryStream();
            // The saved stream must match the sent bytes exactly, from the first byte to the
            // closing "end".
            BufferSaver.Save(((BufferElement)message.Element).Value, saved);
            Assert.Equal(data, saved.ToArray());
        }
    }
}
