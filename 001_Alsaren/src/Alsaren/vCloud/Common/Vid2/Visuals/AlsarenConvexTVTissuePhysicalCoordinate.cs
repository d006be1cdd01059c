/*
 * A convex tissue coordinate with two extra doubles, OriginalZeroRadius and OriginalRocx, and the
 * type tag ConvexTVTissue. ToBytes takes the base class bytes and appends the two extra values.
 * FromBytes reads the whole record back: a type byte, the five base doubles, then the two extras.
 */
using System;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenConvexTVTissuePhysicalCoordinate: AlsarenConvexTissuePhysicalCoordinate
    {
        public double OriginalZeroRadius { get; private set; }
        public double OriginalRocx { get; private set; }
        public AlsarenConvexTVTissuePhysicalCoordinate(double depthEnd, double depthStart, double width, double beamPosition, double zeroRadius, double originalZeroRadius, double originalRocx) : base(depthEnd, depthStart, width, beamPosition, zeroRadius)
        {
            // This runs after the base constructor, so this tag replaces whatever the base
            // assigned.
            Type = PhysicalCoordinateType.ConvexTVTissue;
            OriginalRocx = originalRocx;
            OriginalZeroRadius = originalZeroRadius;
        }

        public override byte[] ToBytes()
        {
            byte[] result;
            using (var ms = new MemoryStream())
            {
                var bytes = base.ToBytes();
                ms.Write(bytes, 0, bytes.Length);
                // Write has already left the position at the end, so the writer appends the two
                // extras after the base bytes.
                ms.Position = ms.Length;
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteDouble(OriginalZeroRadius);
                writer.WriteDouble(OriginalRocx);
                result = ms.ToArray();
            }
            return result;
        }

        public static new AlsarenPhysicalCoordinate FromBytes(byte[] bytes)
        {
            AlsarenPhysicalCoordinate result;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var type = (PhysicalCoordinateType)reader.ReadByte();
                // A record tagged with any other coordinate type is rejected with
                // InvalidCastException before any double is read.
                if (type != PhysicalCoordinateType.ConvexTVTissue)
                {
                    throw new InvalidCastException($"Type not matched, target type:{PhysicalCoordinateType.ConvexTVTissue}, source type:{type}");
                }
                // The stream holds depthStart before depthEnd, while the constructor takes
                // depthEnd first, so the two are passed in swapped order below.
                var depthStart = reader.ReadDouble();
                var depthEnd = reader.ReadDouble();
                var width = reader.ReadDouble();
                var beamPosition = reader.ReadDouble();
                var zeroRadius = reader.ReadDouble();
                var originalZeroRadius = reader.ReadDouble();
                var originalRocx = reader.ReadDouble();
                result = new AlsarenConvexTVTissuePhysicalCoordinate(depthEnd, depthStart, width, beamPosition, zeroRadius, originalZeroRadius, originalRocx);
            }
            return result;
        }
    }
}
