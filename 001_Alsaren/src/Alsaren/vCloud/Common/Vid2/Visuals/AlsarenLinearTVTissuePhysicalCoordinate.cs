/*
 * A linear tissue coordinate that reuses the convex tissue fields and serialized form unchanged,
 * differing only in its LinearTVTissue tag. It has no ToBytes of its own, so its bytes are
 * whatever the base writes. FromBytes reads them back after checking the tag.
 */
using System;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenLinearTVTissuePhysicalCoordinate : AlsarenConvexTissuePhysicalCoordinate
    {
        public AlsarenLinearTVTissuePhysicalCoordinate(double depthEnd, double depthStart, double width, double beamPosition, double zeroRadius) : base(depthEnd, depthStart, width, beamPosition, zeroRadius)
        {
            // This replaces the tag set by the base constructor, which ran first.
            Type = PhysicalCoordinateType.LinearTVTissue;
        }

        public static new AlsarenPhysicalCoordinate FromBytes(byte[] bytes)
        {
            AlsarenPhysicalCoordinate result;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var type = (PhysicalCoordinateType)reader.ReadByte();
                if (type != PhysicalCoordinateType.LinearTVTissue)
                {
                    throw new InvalidCastException($"Type not matched, target type:{PhysicalCoordinateType.LinearTVTissue}, source type:{type}");
                }
                // Five doubles follow the tag, with depthStart first, and depthEnd and depthStart
                // are swapped when passed to the constructor.
                var depthStart = reader.ReadDouble();
                var depthEnd = reader.ReadDouble();
                var width = reader.ReadDouble();
                var beamPosition = reader.ReadDouble();
                var zeroRadius = reader.ReadDouble();
                result = new AlsarenLinearTVTissuePhysicalCoordinate(depthEnd, depthStart, width, beamPosition, zeroRadius);
            }
            return result;
        }
    }
}
