/*
 * A tissue time-motion coordinate tagged PWV that adds no fields; it inherits ToBytes and parses
 * the same five-double layout, accepting only the PWV tag.
 */
using System;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenPWVPhysicalCoordinate: AlsarenTissueTimeMotionPhysicalCoordinate
    {
        public AlsarenPWVPhysicalCoordinate(double sweepSpeed, double max, double min, double depthStart, double depthEnd) : base(sweepSpeed, max, min, depthStart, depthEnd)
        {
            // This overwrites the TissueTimeMotion tag the base constructor set.
            Type = PhysicalCoordinateType.PWV;
        }

        public new static AlsarenPhysicalCoordinate FromBytes(byte[] bytes)
        {
            AlsarenPhysicalCoordinate result;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var type = (PhysicalCoordinateType)reader.ReadByte();
                // Records with the same layout but another tag, such as MAM, are refused with
                // InvalidCastException.
                if (type != PhysicalCoordinateType.PWV)
                {
                    throw new InvalidCastException($"Type not matched, target type:{PhysicalCoordinateType.PWV}, source type:{type}");
                }
                // min, max and sweepSpeed come first in the stream and are passed back in
                // constructor order: sweepSpeed, max, min.
                var min = reader.ReadDouble();
                var max = reader.ReadDouble();
                var sweepSpeed = reader.ReadDouble();
                var depthStart = reader.ReadDouble();
                var depthEnd = reader.ReadDouble();
                result = new AlsarenPWVPhysicalCoordinate(sweepSpeed, max, min, depthStart, depthEnd);
            }
            return result;
        }
    }
}
