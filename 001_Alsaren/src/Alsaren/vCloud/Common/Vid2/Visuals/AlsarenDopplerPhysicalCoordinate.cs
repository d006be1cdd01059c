/*
 * A time-motion coordinate tagged Doppler, with one extra BaseLine value. ToBytes appends BaseLine
 * after the base class bytes. FromBytes checks the type byte, then reads min, max and sweep speed,
 * followed by BaseLine.
 */
using System;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenDopplerPhysicalCoordinate: AlsarenTimeMotionPhysicalCoordinate
    {
        public double BaseLine { get; }

        public AlsarenDopplerPhysicalCoordinate(double sweepSpeed, double max, double min, double baseLine) : base(sweepSpeed, max, min)
        {
            // This is assigned after the base constructor has run, so Doppler is the tag this
            // instance keeps.
            Type = PhysicalCoordinateType.Doppler;
            BaseLine = baseLine;
        }

        public override byte[] ToBytes()
        {
            byte[] result;
            using (var ms = new MemoryStream())
            {
                var bytes = base.ToBytes();
                ms.Write(bytes, 0, bytes.Length);
                ms.Position = ms.Length;
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteDouble(BaseLine);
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
                // Bytes from any other coordinate type are refused here instead of being misread.
                if (type != PhysicalCoordinateType.Doppler)
                {
                    throw new InvalidCastException($"Type not matched, target type:{PhysicalCoordinateType.Doppler}, source type:{type}");
                }
                // The stream order is min, max, sweep speed, but the constructor takes sweepSpeed,
                // max, min; the call below puts them back in constructor order.
                var min = reader.ReadDouble();
                var max = reader.ReadDouble();
                var sweepSpeed = reader.ReadDouble();
                var baseLine = reader.ReadDouble();
                result = new AlsarenDopplerPhysicalCoordinate(sweepSpeed, max, min, baseLine);
            }
            return result;
        }
    }
}
