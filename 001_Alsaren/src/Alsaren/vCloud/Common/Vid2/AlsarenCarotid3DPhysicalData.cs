using System.Collections.Generic;
using System.IO;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace Alsaren.vCloud.Common.Vid2
{
    /// <summary>
    /// The physical data of a carotid 3D volume: the probe it was scanned with and the visuals that give its
    /// coordinates. Layout: the probe length-prefixed, a visual count byte, then each visual length-prefixed.
    /// </summary>
    public class AlsarenCarotid3DPhysicalData
    {
        public AlsarenProbe AlsarenProbe { get; private set; }

        public IList<AlsarenVisual> AlsarenVisuals { get; } = new List<AlsarenVisual>();

        public static AlsarenCarotid3DPhysicalData FromBytes(byte[] bytes)
        {
            var result = new AlsarenCarotid3DPhysicalData();
            using (var ms = new MemoryStream(bytes))
            {
                var reader = new AlsarenStreamReader(ms);
                result.AlsarenProbe = AlsarenProbe.FromBytes(reader.ReadBytes());
                var visualsCount = reader.ReadByte();
                for (var i = 0; i < visualsCount; i++)
                {
                    result.AlsarenVisuals.Add(AlsarenVisual.FromBytes(reader.ReadBytes()));
                }
            }

            return result;
        }
    }
}
