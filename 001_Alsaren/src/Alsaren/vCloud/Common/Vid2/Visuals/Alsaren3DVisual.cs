/*
 * Serialises a 3D visual: the shared visual fields from base.ToBytes, followed by a counted list
 * of AlsarenTissue3DArea records. FromBytes reads the same layout back and returns null when the
 * first byte is not the 3D visual type.
 */
using System.Collections.Generic;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class Alsaren3DVisual: AlsarenVisual
    {
        public IList<AlsarenTissue3DArea> Tissue3DAreas { get; }

        public Alsaren3DVisual()
        {
            this.VisualType = AlsarenVisualType.V3D;
            this.Tissue3DAreas = new List<AlsarenTissue3DArea>();
        }

        /// <summary>
        /// Appends a one-byte area count and each area as a length-prefixed block after the base
        /// bytes, so list order is kept and at most 255 areas are read back.
        /// </summary>
        public override byte[] ToBytes()
        {
            var basic = base.ToBytes();
            byte[] re;
            using (var ms = new MemoryStream())
            {
                ms.Write(basic, 0, basic.Length);
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteByte((byte)this.Tissue3DAreas.Count);
                foreach (var tissue3DArea in Tissue3DAreas)
                {
                    writer.WriteBytes(tissue3DArea.ToBytes());
                }

                re = ms.ToArray();
            }

            return re;

        }

        /// <summary>
        /// Reads type, display mode, indicator, active mode type and the counted mode list in the
        /// same order as the 2D visual, then the tissue areas.
        /// </summary>
        public static AlsarenVisual FromBytes(byte[] bytes)
        {
            Alsaren3DVisual visual = null;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var type = (AlsarenVisualType)reader.ReadByte();
                var mode = (AlsarenDisplayMode)reader.ReadByte();
                // A non-3D type byte returns null and reads nothing more.
                if (type == AlsarenVisualType.V3D)
                {
                    var indicator = (AlsarenVisualIndicator)reader.ReadByte();
                    visual = new Alsaren3DVisual {Indicator = indicator};
                    var activeModeType = (AlsarenModeType)reader.ReadByte();

                    var modeCount = reader.ReadByte();
                    var modes = new List<AlsarenMode>();

                    for (var index = 0; index < modeCount; index++)
                    {
                        var alsarenMode = AlsarenMode.FromBytes(reader.ReadBytes());
                        modes.Add(alsarenMode);
                    }

                    foreach (var alsarenMode in modes)
                    {
                        visual.Modes.Add(alsarenMode);
                    }
                    visual.ActiveModeType = activeModeType;

                    // Areas are parsed into a temporary list first and then copied into
                    // Tissue3DAreas in the order they were read.
                    var atsCount = reader.ReadByte();
                    var ass = new List<AlsarenTissue3DArea>();
                    for (var i = 0; i < atsCount; i++)
                    {
                        var ad = AlsarenTissue3DArea.FromBytes(reader.ReadBytes());
                        ass.Add(ad);
                    }

                    foreach (var area in ass)
                    {
                        visual.Tissue3DAreas.Add(area);
                    }

                    visual.DisplayMode = mode;
                }
            }

            return visual;
        }
    }
}
