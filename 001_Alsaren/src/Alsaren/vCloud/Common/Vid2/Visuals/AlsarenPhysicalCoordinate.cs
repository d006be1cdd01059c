/*
 * Serialises the physical coordinate hierarchy to bytes and back. Each ToBytes override calls
 * base.ToBytes, copies those bytes into a new stream and appends its own doubles, so a record is
 * the root Type byte, then base-class fields, then subclass fields. Reading starts at
 * AlsarenPhysicalCoordinate.FromBytes, which reads the type byte and passes the whole buffer to
 * the matching subclass's FromBytes. That method reads the type byte again, checks it and reads
 * the fields in the order the ToBytes chain wrote them. Concrete constructors overwrite the Type
 * set by their abstract base, and that final value is the one written.
 */
using System;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public abstract class AlsarenPhysicalCoordinate
    {
        /// <summary>
        /// Set by each constructor in the chain; the most-derived constructor runs last, so its
        /// value is the one ToBytes writes.
        /// </summary>
        public PhysicalCoordinateType Type { get; protected set; }


        /// <summary>
        /// Writes only the one-byte Type; overrides build on this so that every record starts with
        /// the byte the dispatcher switches on.
        /// </summary>
        public virtual byte[] ToBytes()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteByte((byte)this.Type);
                data = ms.ToArray();
            }

            return data;
        }

        /// <summary>
        /// Type values without a case leave coordinate null, so callers get null instead of an
        /// exception for an unrecognised first byte.
        /// </summary>
        public static AlsarenPhysicalCoordinate FromBytes(byte[] bytes)
        {
            AlsarenPhysicalCoordinate coordinate = null;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var type = (PhysicalCoordinateType)reader.ReadByte();
                switch (type)
                {
                    case PhysicalCoordinateType.ConvexTissue:
                        // The original buffer is passed on, not the reader's position, because
                        // each subclass FromBytes starts at offset 0 and checks the type byte
                        // itself.
                        coordinate = AlsarenConvexTissuePhysicalCoordinate.FromBytes(bytes);
                        break;
                    case PhysicalCoordinateType.LinearTissue:
                        coordinate = AlsarenLinearTissuePhysicalCoordinate.FromBytes(bytes);
                        break;
                    case PhysicalCoordinateType.ConvexTVTissue:
                        coordinate = AlsarenConvexTVTissuePhysicalCoordinate.FromBytes(bytes);
                        break;
                    case PhysicalCoordinateType.LinearTVTissue:
                        coordinate = AlsarenLinearTVTissuePhysicalCoordinate.FromBytes(bytes);
                        break;
                    case PhysicalCoordinateType.Doppler:
                        coordinate = AlsarenDopplerPhysicalCoordinate.FromBytes(bytes);
                        break;
                    case PhysicalCoordinateType.TissueTimeMotion:
                        coordinate = AlsarenTissueTimeMotionPhysicalCoordinate.FromBytes(bytes);
                        break;
                    case PhysicalCoordinateType.MAM:
                        coordinate = AlsarenMAMPhysicalCoordinate.FromBytes(bytes);
                        break;
                    case PhysicalCoordinateType.PWV:
                        coordinate = AlsarenPWVPhysicalCoordinate.FromBytes(bytes);
                        break;
                }
            }

            return coordinate;
        }
    }

    public abstract class AlsarenTissuePhysicalCoordinate: AlsarenPhysicalCoordinate
    {
        public double DepthEnd { get; }

        public double DepthStart { get; }

        public double Width { get; }

        public double BeamPosition { get; }

        /// <summary>
        /// Tissue is only a provisional Type; the concrete subclass constructors shown here replace
        /// it.
        /// </summary>
        protected AlsarenTissuePhysicalCoordinate(double depthEnd, double depthStart, double width, double beamPosition)
        {
            this.Type = PhysicalCoordinateType.Tissue;
            this.BeamPosition = beamPosition;
            this.Width = width;
            this.DepthStart = depthStart;
            this.DepthEnd = depthEnd;
        }


        /// <summary>
        /// Appends DepthStart, DepthEnd, Width and BeamPosition (32 bytes) after the type byte; the
        /// wire order puts DepthStart first, while the constructor takes depthEnd first.
        /// </summary>
        public override byte[] ToBytes()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                var basicBytes = base.ToBytes();
                ms.Write(basicBytes, 0, basicBytes.Length);
                ms.Position = ms.Length;
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteDouble(this.DepthStart);
                writer.WriteDouble(this.DepthEnd);
                writer.WriteDouble(this.Width);
                writer.WriteDouble(this.BeamPosition);
                data = ms.ToArray();
            }

            return data;
        }
    }

    public abstract class AlsarenTimeMotionPhysicalCoordinate: AlsarenPhysicalCoordinate
    {
        public double SweepSpeed { get; }

        public double Max { get; }

        public double Min { get; }

        /// <summary>
        /// The wire order in ToBytes is Min, Max, SweepSpeed, the reverse of this constructor's
        /// parameter order.
        /// </summary>
        protected AlsarenTimeMotionPhysicalCoordinate(double sweepSpeed, double max, double min)
        {
            this.Type = PhysicalCoordinateType.TimeMotion;
            this.Min = min;
            this.Max = max;
            this.SweepSpeed = sweepSpeed;
        }

        /// <summary>
        /// Adds 24 bytes of doubles after the type byte written by the root class.
        /// </summary>
        public override byte[] ToBytes()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                var basicBytes = base.ToBytes();
                ms.Write(basicBytes, 0, basicBytes.Length);
                ms.Position = ms.Length;
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteDouble(this.Min);
                writer.WriteDouble(this.Max);
                writer.WriteDouble(this.SweepSpeed);
                data = ms.ToArray();
            }

            return data;
        }
    }

    public class AlsarenConvexTissuePhysicalCoordinate: AlsarenTissuePhysicalCoordinate
    {
        public double ZeroRadius { get; private set; }

        public AlsarenConvexTissuePhysicalCoordinate(double depthEnd, double depthStart, double width, double beamPosition, double zeroRadius) : base(depthEnd, depthStart, width, beamPosition)
        {
            this.Type = PhysicalCoordinateType.ConvexTissue;
            this.ZeroRadius = zeroRadius;
        }

        /// <summary>
        /// The chain gives a 41-byte record: 1 type byte, 32 bytes of tissue doubles and 8 bytes
        /// for ZeroRadius.
        /// </summary>
        public override byte[] ToBytes()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                var basicBytes = base.ToBytes();
                ms.Write(basicBytes, 0, basicBytes.Length);
                ms.Position = ms.Length;
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteDouble(this.ZeroRadius);
                data = ms.ToArray();
            }

            return data;
        }

        public static AlsarenPhysicalCoordinate FromBytes(byte[] bytes)
        {
            AlsarenPhysicalCoordinate re;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var type = (PhysicalCoordinateType)reader.ReadByte();
                // Throws rather than reading fields of another layout if the buffer was produced
                // by a different coordinate type.
                if (type != PhysicalCoordinateType.ConvexTissue)
                {
                    throw new InvalidCastException($"Type not matched, target type:{PhysicalCoordinateType.ConvexTissue}, source type:{type}");
                }

                // Reads in wire order (DepthStart before DepthEnd) and then swaps them into the
                // constructor's (depthEnd, depthStart) parameter order, so the values round-trip
                // unchanged.
                var depthStart = reader.ReadDouble();
                var depthEnd = reader.ReadDouble();
                var width = reader.ReadDouble();
                var beamPos = reader.ReadDouble();
                var zero = reader.ReadDouble();
                re = new AlsarenConvexTissuePhysicalCoordinate(depthEnd, depthStart, width, beamPos, zero);
            }

            return re;
        }
    }

    public class AlsarenLinearTissuePhysicalCoordinate: AlsarenTissuePhysicalCoordinate
    {
        public double Steer { get; }

        public AlsarenLinearTissuePhysicalCoordinate(double depthEnd, double depthStart, double width, double beamPosition, double steer) : base(depthEnd, depthStart, width, beamPosition)
        {
            this.Type = PhysicalCoordinateType.LinearTissue;
            this.Steer = steer;
        }
        /// <summary>
        /// Same 41-byte layout as the convex form, with Steer in the last 8 bytes instead of
        /// ZeroRadius.
        /// </summary>
        public override byte[] ToBytes()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                var basicBytes = base.ToBytes();
                ms.Write(basicBytes, 0, basicBytes.Length);
                ms.Position = ms.Length;
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteDouble(this.Steer);
                data = ms.ToArray();
            }

            return data;
        }

        public static AlsarenPhysicalCoordinate FromBytes(byte[] bytes)
        {
            AlsarenPhysicalCoordinate re;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var type = (PhysicalCoordinateType)reader.ReadByte();
                // A buffer whose first byte is another coordinate type is rejected before any
                // doubles are read.
                if (type != PhysicalCoordinateType.LinearTissue)
                {
                    throw new InvalidCastException($"Type not matched, target type:{PhysicalCoordinateType.LinearTissue}, source type:{type}");
                }

                // As in the convex reader, DepthStart comes first on the wire but is passed second
                // to the constructor.
                var depthStart = reader.ReadDouble();
                var depthEnd = reader.ReadDouble();
                var width = reader.ReadDouble();
                var beamPos = reader.ReadDouble();
                var steer = reader.ReadDouble();
                re = new AlsarenLinearTissuePhysicalCoordinate(depthEnd, depthStart, width, beamPos, steer);
            }

            return re;
        }
    }
}
