/*
 * A base visual holding a display mode, an indicator, an active mode type and a list of modes. It
 * is serialized as four header bytes, a one-byte mode count, and each mode's bytes in list order.
 * FromBytes only peeks at the first byte and hands the whole array to the 2D or 3D subclass
 * parser.
 */
using System;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Vid2.Codec;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenVisual
    {
        protected AlsarenVisualType VisualType;

        public AlsarenDisplayMode DisplayMode { get; set; }

        public AlsarenVisualIndicator Indicator { get; set; }

        public AlsarenModeType ActiveModeType { get; set; }

        public System.Collections.Generic.IList<AlsarenMode> Modes { get; }

        public AlsarenVisual()
        {
            ActiveModeType = AlsarenModeType.Undefined;
            Modes = new System.Collections.Generic.List<AlsarenMode>();
            Indicator = AlsarenVisualIndicator.A;
            DisplayMode = AlsarenDisplayMode.Normal;
        }

        public virtual byte[] ToBytes()
        {
            byte[] result = null;
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteByte((byte)VisualType);
                writer.WriteByte((byte)DisplayMode);
                writer.WriteByte((byte)Indicator);
                writer.WriteByte((byte)ActiveModeType);

                // The count is cast to a byte, so lists longer than 255 wrap: 256 modes would be
                // written as a count of 0.
                writer.WriteByte((byte)Modes.Count);
                foreach (var alsarenMode in Modes)
                {
                    writer.WriteBytes(alsarenMode.ToBytes());
                }
                result = ms.ToArray();
            }
            return result;
        }

        public static AlsarenVisual FromBytes(byte[] bytes)
        {
            AlsarenVisual result = null;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var visualType = reader.ReadByte();
                // Tag 0 goes to the 2D parser and tag 1 to the 3D parser, each given the full
                // array including this byte; any other tag returns null.
                if (visualType == 0)
                {
                    result = Alsaren2DVisual.FromBytes(bytes);
                }
                if (visualType == 1)
                {
                    result = Alsaren3DVisual.FromBytes(bytes);
                }
            }
            return result;
        }
    }
}
