/*
 * Holds a logical coordinate frame, meaning flip flags, a rectangular region and units for both
 * axes, and converts it to and from a fixed-size record. It is stored per area type inside a 2D
 * visual.
 */
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenLogicalCoordinate
    {
        public bool IsFlipHorizontal { get; }

        public bool IsFlipVertical { get; }

        public AlsarenRect Region { get; }

        public AlsarenUnit XUnit { get; }

        public AlsarenUnit YUnit { get; }

        public AlsarenLogicalCoordinate(bool isFlipHorizontal, bool isFlipVertical, AlsarenRect region, AlsarenUnit xUnit, AlsarenUnit yUnit)
        {
            this.YUnit = yUnit;
            this.XUnit = xUnit;
            this.Region = region;
            this.IsFlipVertical = isFlipVertical;
            this.IsFlipHorizontal = isFlipHorizontal;
        }

        /// <summary>
        /// The record is a fixed 36 bytes: two bool bytes, two unit bytes, then Left, Top, Right
        /// and Bottom as 8-byte doubles. The wire order differs from the constructor's parameter
        /// order.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteBool(this.IsFlipHorizontal);
                writer.WriteBool(this.IsFlipVertical);
                writer.WriteByte((byte)this.XUnit);
                writer.WriteByte((byte)this.YUnit);
                writer.WriteDouble(this.Region.Left);
                writer.WriteDouble(this.Region.Top);
                writer.WriteDouble(this.Region.Right);
                writer.WriteDouble(this.Region.Bottom);
                data = ms.ToArray();
            }

            return data;
        }

        /// <summary>
        /// Reads the fields in wire order and passes them to the constructor in its own order
        /// (flags, region, x unit, y unit).
        /// </summary>
        public static AlsarenLogicalCoordinate FromBytes(byte[] bytes)
        {
            AlsarenLogicalCoordinate re;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var isFlipH = reader.ReadBool();
                var isFlipV = reader.ReadBool();
                var xu = (AlsarenUnit)reader.ReadByte();
                var yu = (AlsarenUnit)reader.ReadByte();
                var ll = reader.ReadDouble();
                var lt = reader.ReadDouble();
                var rr = reader.ReadDouble();
                var rb = reader.ReadDouble();
                // The region is rebuilt from two points, (Left, Top) and (Right, Bottom), in the
                // same order the four doubles were written.
                var rect = new AlsarenRect(new AlsarenPoint(ll, lt), new AlsarenPoint(rr, rb));
                re = new AlsarenLogicalCoordinate(isFlipH, isFlipV, rect, xu, yu);
            }

            return re;
        }
    }
}
