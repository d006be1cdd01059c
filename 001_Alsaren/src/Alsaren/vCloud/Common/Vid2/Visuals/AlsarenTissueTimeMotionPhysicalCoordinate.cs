/*
 * A time-motion coordinate extended with a depth range. ToBytes takes the base class bytes and
 * appends DepthStart and then DepthEnd. FromBytes checks the TissueTimeMotion tag and reads min,
 * max, sweep speed and the two depths. The MAM and PWV subclasses inherit this ToBytes and parse
 * the same layout under their own tags.
 */
using System;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenTissueTimeMotionPhysicalCoordinate : AlsarenTimeMotionPhysicalCoordinate
    {
        public double DepthStart { get; }
        public double DepthEnd { get; }
        public AlsarenTissueTimeMotionPhysicalCoordinate(double sweepSpeed, double max, double min, double depthStart, double depthEnd) : base(sweepSpeed, max, min)
        {
            Type = PhysicalCoordinateType.TissueTimeMotion;
            DepthEnd = depthEnd;
            DepthStart = depthStart;
        }

        public override byte[] ToBytes()
        {
            byte[] result;
            using (var ms = new MemoryStream())
            {
                var bytes = base.ToBytes();
                ms.Write(bytes, 0, bytes.Length);
                // The position is already at the end after Write, so the depths are appended after
                // the base bytes, start before end.
                ms.Position = ms.Length;

                var writer = new AlsarenStreamWriter(ms);
                writer.WriteDouble(DepthStart);
                writer.WriteDouble(DepthEnd);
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
                // Only the exact TissueTimeMotion tag is accepted; MAM or PWV records must go
                // through their own FromBytes.
                if (type != PhysicalCoordinateType.TissueTimeMotion)
                {
                    throw new InvalidCastException($"Type not matched, target type:{PhysicalCoordinateType.TissueTimeMotion}, source type:{type}");
                }
                var min = reader.ReadDouble();
                var max = reader.ReadDouble();
                var sweepSpeed = reader.ReadDouble();
                var depthStart = reader.ReadDouble();
                var depthEnd = reader.ReadDouble();
                // The values are read as min, max, sweepSpeed but passed in constructor order:
                // sweepSpeed, max, min.
                result = new AlsarenTissueTimeMotionPhysicalCoordinate(sweepSpeed, max, min, depthStart, depthEnd);
            }
            return result;
        }
    }
}
