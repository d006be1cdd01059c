/*
 * Describes the probe that produced the images, holding a name, a type, the associated
 * AlsarenApplication and a frame rate, and converts it to and from bytes. AlsarenImageData stores
 * this record in its file header.
 */
using System.IO;

namespace Alsaren.vCloud.Common.Vid2
{
    public class AlsarenProbe
    {
        public string Name { get; }

        public AlsarenProbeType Type { get; }

        public AlsarenApplication Application { get; }

        public double FrameRate { get; }

        public AlsarenProbe(string name, AlsarenProbeType type, AlsarenApplication application, double frameRate)
        {
            this.Name = name;
            this.Type = type;
            this.Application = application;
            this.FrameRate = frameRate;
        }

        public byte[] ToBytes()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteString(this.Name);
                writer.WriteByte((byte)this.Type);
                // The application is nested as a length-prefixed block, so Application must be
                // non-null, and FromBytes can hand exactly those bytes to
                // AlsarenApplication.FromBytes.
                writer.WriteBytes(this.Application.ToBytes());
                writer.WriteDouble(this.FrameRate);
                data = ms.ToArray();
            }

            return data;
        }

        public static AlsarenProbe FromBytes(byte[] bytes)
        {
            AlsarenProbe probe;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var name = reader.ReadString();
                var type = (AlsarenProbeType)reader.ReadByte();
                // ReadBytes consumes only the nested block's length, which leaves the stream
                // positioned on the FrameRate double that follows it.
                var app = AlsarenApplication.FromBytes(reader.ReadBytes());
                var frameRate = reader.ReadDouble();
                probe = new AlsarenProbe(name, type, app, frameRate);
            }

            return probe;
        }
    }
}
