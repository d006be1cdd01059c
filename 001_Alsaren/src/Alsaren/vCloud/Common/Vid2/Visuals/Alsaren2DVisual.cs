/*
 * Serialises a 2D visual: the shared visual fields produced by base.ToBytes, followed by two keyed
 * maps of physical and logical coordinates per area type. FromBytes rebuilds the object from the
 * same layout and returns null when the first byte is not the 2D visual type. Physical coordinates
 * are dispatched through AlsarenPhysicalCoordinate.FromBytes, so each one's own type byte decides
 * which subclass is created.
 */
using System.Collections.Generic;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class Alsaren2DVisual: AlsarenVisual
    {
        public Dictionary<AlsarenVisualAreaType, AlsarenLogicalCoordinate> LogicalCoordinates { get; }

        public Dictionary<AlsarenVisualAreaType, AlsarenPhysicalCoordinate> PhysicalCoordinates { get; }

        public Alsaren2DVisual()
        {
            this.VisualType = AlsarenVisualType.V2D;
            this.LogicalCoordinates = new Dictionary<AlsarenVisualAreaType, AlsarenLogicalCoordinate>();
            this.PhysicalCoordinates = new Dictionary<AlsarenVisualAreaType, AlsarenPhysicalCoordinate>();
        }

        /// <summary>
        /// Appends, after the base bytes, a one-byte physical count with (area type byte,
        /// length-prefixed coordinate) pairs, then the same shape for logical coordinates; physical
        /// must come first because FromBytes reads them first.
        /// </summary>
        public override byte[] ToBytes()
        {
            var basic = base.ToBytes();
            byte[] re;
            using (var ms = new MemoryStream())
            {
                ms.Write(basic, 0, basic.Length);
                var writer = new AlsarenStreamWriter(ms);
                // Counts and area-type keys are one byte each, so each map is read back with at
                // most 255 entries.
                writer.WriteByte((byte)this.PhysicalCoordinates.Count);
                foreach (var type in this.PhysicalCoordinates.Keys)
                {
                    writer.WriteByte((byte)type);
                    writer.WriteBytes(this.PhysicalCoordinates[type].ToBytes());
                }
                writer.WriteByte((byte)this.LogicalCoordinates.Count);
                foreach (var areaType in this.LogicalCoordinates.Keys)
                {
                    writer.WriteByte((byte)areaType);
                    writer.WriteBytes(this.LogicalCoordinates[areaType].ToBytes());
                }

                re = ms.ToArray();
            }

            return re;
        }

        /// <summary>
        /// Expects the visual type byte, a display mode byte, an indicator byte, an active mode
        /// type byte, a mode count and that many length-prefixed modes ahead of the coordinate
        /// maps.
        /// </summary>
        public static AlsarenVisual FromBytes(byte[] bytes)
        {
            Alsaren2DVisual visual = null;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var type = (AlsarenVisualType)reader.ReadByte();
                var mode = (AlsarenDisplayMode)reader.ReadByte();
                // Any other visual type leaves visual null and returns null without reading the
                // remaining bytes.
                if (type == AlsarenVisualType.V2D)
                {
                    var indicator = (AlsarenVisualIndicator)reader.ReadByte();
                    var activeModeType = (AlsarenModeType)reader.ReadByte();

                    var modeCount = reader.ReadByte();
                    var modes = new List<AlsarenMode>();

                    for (var index = 0; index < modeCount; index++)
                    {
                        var alsarenMode = AlsarenMode.FromBytes(reader.ReadBytes());
                        modes.Add(alsarenMode);
                    }

                    visual = new Alsaren2DVisual {Indicator = indicator};
                    foreach (var alsarenMode in modes)
                    {
                        visual.Modes.Add(alsarenMode);
                    }
                    visual.ActiveModeType = activeModeType;


                    // Each coordinate block carries its own length prefix, so reading it with
                    // ReadBytes leaves the stream on the next area-type byte even though the block
                    // is parsed separately.
                    var physicalCoordinatesCount = reader.ReadByte();
                    var physicalCoordinates = new Dictionary<AlsarenVisualAreaType, AlsarenPhysicalCoordinate>();
                    for (var i = 0; i < physicalCoordinatesCount; i++)
                    {
                        var areaType = (AlsarenVisualAreaType)reader.ReadByte();
                        var physicalCoordinate = AlsarenPhysicalCoordinate.FromBytes(reader.ReadBytes());
                        // Dictionary.Add throws on a repeated area type, so a record with
                        // duplicate keys fails here; ToBytes writes each key only once.
                        physicalCoordinates.Add(areaType, physicalCoordinate);
                    }

                    var logicalCoordinatesCount = reader.ReadByte();
                    var logicalCoordinates = new Dictionary<AlsarenVisualAreaType, AlsarenLogicalCoordinate>();
                    for (var i = 0; i < logicalCoordinatesCount; i++)
                    {
                        var areaType = (AlsarenVisualAreaType)reader.ReadByte();
                        var logicalCoordinate = AlsarenLogicalCoordinate.FromBytes(reader.ReadBytes());
                        logicalCoordinates.Add(areaType, logicalCoordinate);
                    }

                    // The maps are filled into the new visual only after the whole record has been
                    // parsed, so a read error stops the method before it returns anything.
                    foreach (var areaType in physicalCoordinates.Keys)
                    {
                        visual.PhysicalCoordinates.Add(areaType, physicalCoordinates[areaType]);
                    }

                    foreach (var areaType in logicalCoordinates.Keys)
                    {
                        visual.LogicalCoordinates.Add(areaType, logicalCoordinates[areaType]);
                    }

                    visual.DisplayMode = mode;
                }
            }

            return visual;
        }

    }
}
