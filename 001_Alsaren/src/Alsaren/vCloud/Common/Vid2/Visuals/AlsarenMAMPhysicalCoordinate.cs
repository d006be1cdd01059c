/*
 * A tissue time-motion coordinate tagged MAM, with no fields of its own. It inherits ToBytes
 * unchanged, and FromBytes parses the same five doubles as the base class, accepting only records
 * tagged MAM.
 */
using System;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenMAMPhysicalCoordinate : AlsarenTissueTimeMotionPhysicalCoordinate
    {
        public AlsarenMAMPhysicalCoordinate(double sweepSpeed, double max, double min, double depthStart, double depthEnd) : base(sweepSpeed, max, min, depthStart, depthEnd)
        {
            // The base constructor has already set TissueTimeMotion; this replaces it with MAM.
            Type = PhysicalCoordinateType.MAM;
        }

        public new static AlsarenPhysicalCoordinate FromBytes(byte[] bytes)
        {
            AlsarenPhysicalCoordinate result;
            using (var memoryStream = new MemoryStream(bytes))
            {
                memoryStream.Position = 0;
                var reader = new AlsarenStreamReader(memoryStream);
                var type = (PhysicalCoordinateType)reader.ReadByte();
                // A base TissueTimeMotion record fails here even though its bytes have the same
                // layout.
                if (type!= PhysicalCoordinateType.MAM)
                {
                    throw new InvalidCastException($"Type not matched, target type:{PhysicalCoordinateType.MAM}, source type:{type}");
                }
                // Field order is identical to the one in
                // AlsarenTissueTimeMotionPhysicalCoordinate.FromBytes.
                var min = reader.ReadDouble();
                var max = reader.ReadDouble();
                var sweepSpeed = reader.ReadDouble();
                var depthStart = reader.ReadDouble();
                var depthEnd = reader.ReadDouble();
                // The read order is min, max, sweepSpeed, and the constructor takes sweepSpeed
                // first, so the values are reordered here.
                result = new AlsarenMAMPhysicalCoordinate(sweepSpeed, max, min, depthStart, depthEnd);
            }
            return result;
        }
    }
}
