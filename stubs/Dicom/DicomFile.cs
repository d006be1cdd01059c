// Stand-in for fo-dicom's file reading (Dicom.DicomFile, DicomDataset, DicomTag): reads a DICOM
// Part 10 file (preamble, "DICM", file meta in explicit VR little endian, then the data set in
// implicit or explicit VR little endian) and keeps each top-level element's value bytes.
// Sequences and encapsulated values are stepped over, not kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dicom
{
    public struct DicomTag : IEquatable<DicomTag>
    {
        public DicomTag(ushort group, ushort element)
        {
            Group = group;
            Element = element;
        }

        /// <summary>Cine Rate (0018,0040), IS.</summary>
        public static readonly DicomTag CineRate = new DicomTag(0x0018, 0x0040);

        /// <summary>Recommended Display Frame Rate (0008,2144), IS.</summary>
        public static readonly DicomTag RecommendedDisplayFrameRate = new DicomTag(0x0008, 0x2144);

        /// <summary>Patient's Name (0010,0010), PN.</summary>
        public static readonly DicomTag PatientName = new DicomTag(0x0010, 0x0010);

        /// <summary>Patient ID (0010,0020), LO.</summary>
        public static readonly DicomTag PatientID = new DicomTag(0x0010, 0x0020);

        public ushort Group { get; private set; }

        public ushort Element { get; private set; }

        public bool Equals(DicomTag other)
        {
            return Group == other.Group && Element == other.Element;
        }

        public override bool Equals(object obj)
        {
            return obj is DicomTag && Equals((DicomTag)obj);
        }

        public override int GetHashCode()
        {
            return (Group << 16) | Element;
        }
    }

    public class DicomDataset : IEnumerable<DicomItem>
    {
        private readonly Dictionary<DicomTag, byte[]> _values = new Dictionary<DicomTag, byte[]>();
        private readonly List<DicomItem> _items = new List<DicomItem>();

        internal void Add(DicomTag tag, string vr, byte[] value)
        {
            _values[tag] = value;
            _items.Add(DicomItem.Create(tag, vr, value));
        }

        public IEnumerator<DicomItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Contains(DicomTag tag)
        {
            return _values.ContainsKey(tag);
        }

        /// <summary>The element's value: its bytes as byte[], its text (trailing padding removed) as string.</summary>
        public T Get<T>(DicomTag tag, T defaultValue)
        {
            byte[] value;
            if (!_values.TryGetValue(tag, out value)) return defaultValue;
            if (typeof(T) == typeof(byte[])) return (T)(object)value;
            if (typeof(T) == typeof(string)) return (T)(object)Encoding.ASCII.GetString(value).TrimEnd(' ', '\0');
            throw new NotSupportedException("Value type " + typeof(T).Name);
        }

        /// <summary>The element's first value, read from its text (IS, DS and the like); throws when the element is absent.</summary>
        public T GetSingleValue<T>(DicomTag tag)
        {
            if (!Contains(tag)) throw new KeyNotFoundException(string.Format("Tag ({0:X4},{1:X4}) not found", tag.Group, tag.Element));
            var text = Get(tag, string.Empty).Split('\\')[0].Trim();
            return (T)Convert.ChangeType(text, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The element's first value, or defaultValue when the element is absent or holds no value.</summary>
        public T GetSingleValueOrDefault<T>(DicomTag tag, T defaultValue)
        {
            return Get(tag, string.Empty).Length == 0 ? defaultValue : GetSingleValue<T>(tag);
        }
    }

    public class DicomFile
    {
        private const string ExplicitVrLittleEndian = "1.2.840.10008.1.2.1";
        private const string ImplicitVrLittleEndian = "1.2.840.10008.1.2";
        private static readonly HashSet<string> LongVrs = new HashSet<string> { "OB", "OD", "OF", "OL", "OW", "SQ", "UC", "UN", "UR", "UT" };

        private DicomFile()
        {
            Dataset = new DicomDataset();
        }

        public DicomDataset Dataset { get; private set; }

        public static DicomFile Open(string fileName)
        {
            using (var reader = new BinaryReader(File.OpenRead(fileName)))
            {
                reader.BaseStream.Seek(128, SeekOrigin.Begin);
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "DICM")
                {
                    throw new InvalidDataException("Not a DICOM Part 10 file: " + fileName);
                }
                var file = new DicomFile();
                var meta = new DicomDataset();
                // The file meta group is always explicit VR.
                while (reader.BaseStream.Position < reader.BaseStream.Length && PeekGroup(reader) == 0x0002)
                {
                    ReadElement(reader, true, meta);
                }
                var syntax = meta.Get(new DicomTag(0x0002, 0x0010), ExplicitVrLittleEndian);
                if (syntax != ExplicitVrLittleEndian && syntax != ImplicitVrLittleEndian)
                {
                    throw new NotSupportedException("Transfer syntax " + syntax);
                }
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    ReadElement(reader, syntax == ExplicitVrLittleEndian, file.Dataset);
                }
                return file;
            }
        }

        private static ushort PeekGroup(BinaryReader reader)
        {
            var group = reader.ReadUInt16();
            reader.BaseStream.Seek(-2, SeekOrigin.Current);
            return group;
        }

        /// <summary>Reads one element; kept in the data set when one is given and its length is defined.</summary>
        private static DicomTag ReadElement(BinaryReader reader, bool explicitVr, DicomDataset dataset)
        {
            var tag = new DicomTag(reader.ReadUInt16(), reader.ReadUInt16());
            uint length;
            string vr = null;
            if (tag.Group == 0xFFFE)
            {
                length = reader.ReadUInt32();
            }
            else if (explicitVr)
            {
                vr = Encoding.ASCII.GetString(reader.ReadBytes(2));
                if (LongVrs.Contains(vr))
                {
                    reader.ReadUInt16();
                    length = reader.ReadUInt32();
                }
                else
                {
                    length = reader.ReadUInt16();
                }
            }
            else
            {
                length = reader.ReadUInt32();
            }

            if (length == 0xFFFFFFFF)
            {
                // Undefined length: items (or nested elements) up to the matching delimiter.
                var end = tag.Group == 0xFFFE ? new DicomTag(0xFFFE, 0xE00D) : new DicomTag(0xFFFE, 0xE0DD);
                while (!ReadElement(reader, explicitVr, null).Equals(end))
                {
                }
            }
            else if (tag.Group == 0xFFFE)
            {
                // An item of defined length (or a delimiter, of length 0): stepped over.
                reader.BaseStream.Seek(length, SeekOrigin.Current);
            }
            else
            {
                var value = reader.ReadBytes((int)length);
                if (dataset != null) dataset.Add(tag, vr, value);
            }
            return tag;
        }
    }
}
