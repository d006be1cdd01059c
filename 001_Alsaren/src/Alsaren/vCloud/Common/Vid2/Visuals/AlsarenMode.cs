/*
 * Holds a named mode with a display name and a mode type, and converts it to and from a record of
 * two length-prefixed strings followed by one type byte. Visuals store a counted list of these
 * records.
 */
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenMode
    {
        public string Name { get; }

        public string DisplayName { get;  }

        public AlsarenModeType Type { get; }

        public AlsarenMode(string name, string displayName, AlsarenModeType type)
        {
            this.Name = name;
            this.DisplayName = displayName;
            this.Type = type;
        }

        /// <summary>
        /// Name and DisplayName must be non-null, because WriteString encodes them; the type enum
        /// is cut to one byte.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteString(this.Name);
                writer.WriteString(this.DisplayName);
                writer.WriteByte((byte)this.Type);
                data = ms.ToArray();
            }

            return data;
        }

        /// <summary>
        /// The two strings are read in the same order they were written, so swapping them would
        /// swap Name and DisplayName without any error.
        /// </summary>
        public static AlsarenMode FromBytes(byte[] bytes)
        {
            AlsarenMode mode;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var name = reader.ReadString();
                var displayName = reader.ReadString();
                var type = (AlsarenModeType)reader.ReadByte();
                mode = new AlsarenMode(name, displayName, type);
            }

            return mode;
        }
    }
}
