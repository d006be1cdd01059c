// Written for the build: the DICOM export (AlsarenExtendedDataGenerator) keeps a data set's tags in
// the Vid file's extended data as these tag/value pairs; nothing in the repo held them.
using System.Collections.Generic;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2
{
    /// <summary>
    /// A tag as group and element, four upper-case hex digits each (as listed in UploadVidTags.conf).
    /// </summary>
    public class VidTag
    {
        /// <summary>
        /// Stores group and element as given, with no format check. VidTag does not override Equals
        /// or GetHashCode, so as a dictionary key two tags with the same digits stay separate
        /// entries.
        /// </summary>
        public VidTag(string group, string element)
        {
            Group = group;
            Element = element;
        }

        public string Group { get; }

        public string Element { get; }
    }

    /// <summary>
    /// A tag's value: a type byte and the value, as the Vid stream writes them.
    /// </summary>
    public interface IVidValue
    {
        byte[] ToBytes();
    }

    /// <summary>
    /// Each subclass fixes its own type byte (1 to 9) through this constructor and encodes the
    /// value in Write. ToBytes puts the type byte first so a reader knows how to decode what
    /// follows.
    /// </summary>
    public abstract class VidValueElement<T> : IVidValue
    {
        protected VidValueElement(byte type, T value)
        {
            Type = type;
            Value = value;
        }

        public byte Type { get; }

        public T Value { get; }

        /// <summary>
        /// For example, new VidByteValueElement(7) yields the type byte 9 followed by 7 as written
        /// by WriteByte.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteByte(Type);
                Write(writer);
                return ms.ToArray();
            }
        }

        internal abstract void Write(AlsarenStreamWriter writer);
    }

    public class VidStringValueElement : VidValueElement<string>
    {
        public VidStringValueElement(string value) : base(1, value) { }
        internal override void Write(AlsarenStreamWriter writer) => writer.WriteString(Value);
    }

    public class VidUshortValueElement : VidValueElement<ushort>
    {
        public VidUshortValueElement(ushort value) : base(2, value) { }
        /// <summary>
        /// The cast runs in the default unchecked context and keeps the bits: 65535 is written as
        /// the short -1. Type byte 2, not 3, marks it as unsigned.
        /// </summary>
        internal override void Write(AlsarenStreamWriter writer) => writer.WriteShort((short)Value);
    }

    public class VidShortValueElement : VidValueElement<short>
    {
        public VidShortValueElement(short value) : base(3, value) { }
        internal override void Write(AlsarenStreamWriter writer) => writer.WriteShort(Value);
    }

    public class VidLongValueElement : VidValueElement<long>
    {
        public VidLongValueElement(long value) : base(4, value) { }
        internal override void Write(AlsarenStreamWriter writer) => writer.WriteLong(Value);
    }

    public class VidUlongValueElement : VidValueElement<ulong>
    {
        public VidUlongValueElement(ulong value) : base(5, value) { }
        /// <summary>
        /// The bits are reinterpreted as signed: ulong.MaxValue is written as the long -1, and type
        /// byte 5 tells it apart from a real long.
        /// </summary>
        internal override void Write(AlsarenStreamWriter writer) => writer.WriteLong((long)Value);
    }

    public class VidDoubleValueElement : VidValueElement<double>
    {
        public VidDoubleValueElement(double value) : base(6, value) { }
        internal override void Write(AlsarenStreamWriter writer) => writer.WriteDouble(Value);
    }

    public class VidIntegerValueElement : VidValueElement<int>
    {
        public VidIntegerValueElement(int value) : base(7, value) { }
        internal override void Write(AlsarenStreamWriter writer) => writer.WriteInt(Value);
    }

    public class VidUintValueElement : VidValueElement<uint>
    {
        public VidUintValueElement(uint value) : base(8, value) { }
        /// <summary>
        /// As with the other unsigned types, 4294967295 is written as the int -1 under type byte 8.
        /// </summary>
        internal override void Write(AlsarenStreamWriter writer) => writer.WriteInt((int)Value);
    }

    public class VidByteValueElement : VidValueElement<byte>
    {
        public VidByteValueElement(byte value) : base(9, value) { }
        internal override void Write(AlsarenStreamWriter writer) => writer.WriteByte(Value);
    }

    /// <summary>
    /// The tag/value pairs as a count, then per pair group, element and the value's bytes.
    /// </summary>
    public class VidExtendedData
    {
        /// <summary>
        /// Kept by reference, not copied, so entries the caller adds after construction still
        /// appear in ToBytes.
        /// </summary>
        private readonly Dictionary<VidTag, IVidValue> _values;

        public VidExtendedData(Dictionary<VidTag, IVidValue> values)
        {
            _values = values;
        }

        /// <summary>
        /// Pairs follow the dictionary's enumeration order. An empty dictionary gives only the
        /// count 0, and a null one makes _values.Count throw. Each value goes through WriteBytes as
        /// one block, type byte included.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteInt(_values.Count);
                foreach (var pair in _values)
                {
                    writer.WriteString(pair.Key.Group);
                    writer.WriteString(pair.Key.Element);
                    writer.WriteBytes(pair.Value.ToBytes());
                }
                return ms.ToArray();
            }
        }
    }
}
