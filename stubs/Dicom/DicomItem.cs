// Stand-in for fo-dicom's element classes (Dicom.DicomItem, DicomElement, DicomStringElement,
// DicomValueElement<T>, DicomSequence): the top-level elements DicomFile reads, typed by their VR.
// Implicit VR files carry no VR, so their elements stay plain items; sequences are stepped over
// by the reader, so no DicomSequence is made from a file.
using System;
using System.Collections.Generic;
using System.Text;

namespace Dicom
{
    public class DicomItem
    {
        private static readonly HashSet<string> StringVrs = new HashSet<string> { "AE", "AS", "CS", "DA", "DS", "DT", "IS", "LO", "LT", "PN", "SH", "ST", "TM", "UC", "UI", "UR", "UT" };

        protected DicomItem(DicomTag tag)
        {
            Tag = tag;
        }

        public DicomTag Tag { get; private set; }

        internal static DicomItem Create(DicomTag tag, string vr, byte[] value)
        {
            // A null VR gives a bare DicomItem here, whereas fo-dicom's DicomItem is abstract and
            // cannot be created itself.
            if (vr == null) return new DicomItem(tag);
            if (StringVrs.Contains(vr)) return new DicomStringElement(tag, value);
            switch (vr)
            {
                case "US": case "OW": return new DicomValueElement<ushort>(tag, value);
                case "SS": return new DicomValueElement<short>(tag, value);
                case "UL": case "OL": return new DicomValueElement<uint>(tag, value);
                case "SL": return new DicomValueElement<int>(tag, value);
                case "SV": return new DicomValueElement<long>(tag, value);
                case "UV": case "OV": return new DicomValueElement<ulong>(tag, value);
                case "FL": case "OF": return new DicomValueElement<float>(tag, value);
                case "FD": case "OD": return new DicomValueElement<double>(tag, value);
                case "OB": return new DicomValueElement<byte>(tag, value);
                default: return new DicomElement(tag, value);
            }
        }
    }

    public class DicomElement : DicomItem
    {
        internal DicomElement(DicomTag tag, byte[] value) : base(tag)
        {
            Value = value;
        }

        internal byte[] Value { get; private set; }
    }

    public class DicomStringElement : DicomElement
    {
        internal DicomStringElement(DicomTag tag, byte[] value) : base(tag, value)
        {
        }

        /// <summary>The element's text, trailing padding removed.</summary>
        public T Get<T>()
        {
            // This stub always decodes the text as ASCII, whereas fo-dicom decodes string values
            // with the data set's specific character set.
            return (T)Convert.ChangeType(Encoding.ASCII.GetString(Value).TrimEnd(' ', '\0'), typeof(T));
        }
    }

    public class DicomValueElement<T> : DicomElement where T : struct
    {
        internal DicomValueElement(DicomTag tag, byte[] value) : base(tag, value)
        {
        }

        /// <summary>The element's first value (little endian).</summary>
        public TValue Get<TValue>()
        {
            var size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
            var values = new T[Value.Length / size];
            Buffer.BlockCopy(Value, 0, values, 0, values.Length * size);
            return (TValue)(object)values[0];
        }
    }

    public class DicomSequence : DicomItem
    {
        internal DicomSequence(DicomTag tag) : base(tag)
        {
            Items = new List<DicomDataset>();
        }

        public IList<DicomDataset> Items { get; private set; }
    }
}
