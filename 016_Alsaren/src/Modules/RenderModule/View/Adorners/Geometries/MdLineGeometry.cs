using System.Windows;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Modules.RenderModule.View.Adorners.Geometries
{
    /// <summary>
    /// A gate on a sample line: from Start to End along the line.
    /// </summary>
    public struct Volume
    {
        public Volume(Point start, Point end)
            : this()
        {
            Start = start;
            End = end;
        }

        public Point Start { get; private set; }

        public Point End { get; private set; }
    }

    /// <summary>
    /// A Doppler or M sample line: its ends, the sample volume on it, further gates, and the angle correction in degrees.
    /// </summary>
    public class MdLineGeometry : IAdornerGeometry
    {
        public MdLineGeometry(Point start, Point end, Volume sampleVolume, Volume[] subVolumes, double angleCorrect)
        {
            Start = start;
            End = end;
            SampleVolume = sampleVolume;
            SubVolumes = subVolumes;
            AngleCorrect = angleCorrect;
        }

        public Point Start { get; private set; }

        public Point End { get; private set; }

        public Volume SampleVolume { get; private set; }

        public Volume[] SubVolumes { get; private set; }

        public double AngleCorrect { get; private set; }
    }
}
