// Stand-in for the #SNMP library's data types (SharpSnmpLib): object identifiers, octet strings,
// variable bindings and the BER encoding SNMPv1 messages use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Alsaren.Services.SystemServices.NetworkPrinter.SNMP
{
    public enum VersionCode
    {
        V1 = 0,
    }

    public enum SnmpType
    {
        Integer32 = 0x02,
        OctetString = 0x04,
        Null = 0x05,
        ObjectIdentifier = 0x06,
        IPAddress = 0x40,
        Counter32 = 0x41,
        Gauge32 = 0x42,
        TimeTicks = 0x43,
        Opaque = 0x44,
        Counter64 = 0x46,
        NoSuchObject = 0x80,
        NoSuchInstance = 0x81,
        EndOfMibView = 0x82,
    }

    public interface ISnmpData
    {
        SnmpType TypeCode { get; }
    }

    /// <summary>
    /// A value as received: its type and its content bytes.
    /// </summary>
    public class SnmpData : ISnmpData
    {
        private readonly byte[] _content;

        internal SnmpData(SnmpType typeCode, byte[] content)
        {
            TypeCode = typeCode;
            _content = content;
        }

        public SnmpType TypeCode { get; private set; }

        public override string ToString()
        {
            switch (TypeCode)
            {
                case SnmpType.Integer32:
                case SnmpType.Counter32:
                case SnmpType.Gauge32:
                case SnmpType.TimeTicks:
                case SnmpType.Counter64:
                    return Ber.ToInteger(_content).ToString(CultureInfo.InvariantCulture);
                case SnmpType.IPAddress:
                    return string.Join(".", _content.Select(b => b.ToString(CultureInfo.InvariantCulture)));
                case SnmpType.Null:
                    return "Null";
                default:
                    return BitConverter.ToString(_content);
            }
        }
    }

    public class OctetString : ISnmpData
    {
        private readonly byte[] _raw;

        public OctetString(string text)
            : this(Encoding.UTF8.GetBytes(text))
        {
        }

        internal OctetString(byte[] raw)
        {
            _raw = raw;
        }

        public SnmpType TypeCode
        {
            get { return SnmpType.OctetString; }
        }

        internal byte[] GetRaw()
        {
            return _raw;
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(_raw);
        }
    }

    public class ObjectIdentifier : ISnmpData
    {
        private readonly uint[] _arcs;

        public ObjectIdentifier(string text)
            : this(text.Trim('.').Split('.').Select(x => uint.Parse(x, CultureInfo.InvariantCulture)).ToArray())
        {
        }

        internal ObjectIdentifier(uint[] arcs)
        {
            if (arcs.Length < 2)
            {
                throw new ArgumentException("An object identifier has at least two arcs.");
            }
            _arcs = arcs;
        }

        public SnmpType TypeCode
        {
            get { return SnmpType.ObjectIdentifier; }
        }

        internal uint[] ToNumerical()
        {
            return _arcs;
        }

        internal bool IsIn(ObjectIdentifier subtree)
        {
            var root = subtree.ToNumerical();
            return _arcs.Length > root.Length && _arcs.Take(root.Length).SequenceEqual(root);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ObjectIdentifier;
            return other != null && other._arcs.SequenceEqual(_arcs);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return string.Join(".", _arcs.Select(x => x.ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// A variable binding: an object identifier and its value (Null in a request).
    /// </summary>
    public class Variable
    {
        public Variable(ObjectIdentifier id)
            : this(id, new SnmpData(SnmpType.Null, new byte[0]))
        {
        }

        public Variable(ObjectIdentifier id, ISnmpData data)
        {
            Id = id;
            Data = data;
        }

        public ObjectIdentifier Id { get; private set; }

        public ISnmpData Data { get; private set; }

        public override string ToString()
        {
            return string.Format("Id: {0}; Data: {1}", Id, Data);
        }
    }

    /// <summary>
    /// Basic encoding rules for the types above: tag, length, content.
    /// </summary>
    internal static class Ber
    {
        internal static byte[] Encode(byte tag, params byte[][] contents)
        {
            var content = contents.SelectMany(x => x).ToArray();
            var result = new List<byte> { tag };
            if (content.Length < 0x80)
            {
                result.Add((byte)content.Length);
            }
            else
            {
                var length = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                result.Add((byte)(0x80 | length.Length));
                result.AddRange(length);
            }
            result.AddRange(content);
            return result.ToArray();
        }

        internal static byte[] Integer(long value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToList();
            while (bytes.Count > 1 && ((bytes[0] == 0 && bytes[1] < 0x80) || (bytes[0] == 0xFF && bytes[1] >= 0x80)))
            {
                bytes.RemoveAt(0);
            }
            return Encode(0x02, bytes.ToArray());
        }

        internal static long ToInteger(byte[] content)
        {
            long value = content.Length > 0 && content[0] >= 0x80 ? -1 : 0;
            foreach (var b in content)
            {
                value = (value << 8) | b;
            }
            return value;
        }

        internal static byte[] Data(ISnmpData data)
        {
            var oid = data as ObjectIdentifier;
            if (oid != null)
            {
                var arcs = oid.ToNumerical();
                var content = new List<byte> { (byte)(arcs[0] * 40 + arcs[1]) };
                foreach (var arc in arcs.Skip(2))
                {
                    var groups = new List<byte> { (byte)(arc & 0x7F) };
                    for (var rest = arc >> 7; rest > 0; rest >>= 7)
                    {
                        groups.Insert(0, (byte)(0x80 | (rest & 0x7F)));
                    }
                    content.AddRange(groups);
                }
                return Encode(0x06, content.ToArray());
            }
            var text = data as OctetString;
            if (text != null)
            {
                return Encode(0x04, text.GetRaw());
            }
            return Encode(0x05);
        }

        /// <summary>
        /// Reads one tag-length-value at the reader's position.
        /// </summary>
        internal static KeyValuePair<byte, byte[]> Read(BinaryReader reader)
        {
            byte tag = reader.ReadByte();
            int length = reader.ReadByte();
            if (length >= 0x80)
            {
                int count = length & 0x7F;
                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | reader.ReadByte();
                }
            }
            var content = reader.ReadBytes(length);
            if (content.Length != length)
            {
                throw new EndOfStreamException("Truncated SNMP message.");
            }
            return new KeyValuePair<byte, byte[]>(tag, content);
        }

        internal static ISnmpData ToData(byte tag, byte[] content)
        {
            switch (tag)
            {
                case 0x04:
                    return new OctetString(content);
                case 0x06:
                    var arcs = new List<uint> { (uint)(content[0] / 40), (uint)(content[0] % 40) };
                    uint arc = 0;
                    foreach (var b in content.Skip(1))
                    {
                        arc = (arc << 7) | (uint)(b & 0x7F);
                        if ((b & 0x80) == 0)
                        {
                            arcs.Add(arc);
                            arc = 0;
                        }
                    }
                    return new ObjectIdentifier(arcs.ToArray());
                default:
                    return new SnmpData((SnmpType)tag, content);
            }
        }
    }
}
