/*
 * Describes a 3D tissue area by its bounds, a CmPerPixel scale, a global offset and an area
 * indicator, and serializes it to a flat byte record. ToBytes writes one indicator byte and then
 * seven doubles, and FromBytes reads them back in the same order.
 */
using System.IO;
using System.Linq;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenTissue3DArea
    {
        public AlsarenRect Bounds { get; }

        public double CmPerPixel { get; }

        public AlsarenPoint GlobalOffset { get; }

        public AlsarenAreaIndicator Indicator { get; }

        public AlsarenTissue3DArea(AlsarenRect bounds, double cmPerPixel, AlsarenPoint globalOffset, AlsarenAreaIndicator indicator)
        {
            Indicator = indicator;
            GlobalOffset = globalOffset;
            CmPerPixel = cmPerPixel;
            Bounds = bounds;
        }

        public byte[] ToBytes()
        {
            byte[] result;
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                // The order is indicator, CmPerPixel, offset X and Y, then Left, Top, Right,
                // Bottom, and FromBytes depends on exactly this order. GlobalOffset and Bounds are
                // dereferenced, so neither may be null.
                writer.WriteByte((byte)Indicator);
                writer.WriteDouble(CmPerPixel);
                writer.WriteDouble(GlobalOffset.X);
                writer.WriteDouble(GlobalOffset.Y);
                writer.WriteDouble(Bounds.Left);
                writer.WriteDouble(Bounds.Top);
                writer.WriteDouble(Bounds.Right);
                writer.WriteDouble(Bounds.Bottom);
                result = ms.ToArray();
            }
            return result;
        }

        public static AlsarenTissue3DArea FromBytes(byte[] tissue3DAreaData)
        {
            AlsarenTissue3DArea result;
            using (var ms = new MemoryStream(tissue3DAreaData))
            {
                var reader = new AlsarenStreamReader(ms);
                // No type or length header is read; the first byte is taken as the indicator.
                var indicator = (AlsarenAreaIndicator)reader.ReadByte();
                var cmPerPixel = reader.ReadDouble();
                var globalOffsetX = reader.ReadDouble();
                var globalOffsetY = reader.ReadDouble();
                var gloablOffset = new AlsarenPoint(globalOffsetX, globalOffsetY);
                var left = reader.ReadDouble();
                var top = reader.ReadDouble();
                var right = reader.ReadDouble();
                var bottom = reader.ReadDouble();
                // Bounds are rebuilt from two corners, which skips the negative-size check, so the
                // edges come back exactly as written even if Right is left of Left.
                result = new AlsarenTissue3DArea(new AlsarenRect(new AlsarenPoint(left, top), new AlsarenPoint(right, bottom)), cmPerPixel, gloablOffset, indicator);
            }
            return result;
        }
    }
}
