// Written for the build: declared nowhere in the sources. The M-mode / Doppler sample lines on a tissue image:
// each line's two ends, its sample volume (gate) and sub-volumes along it, and the angle correction, as the
// render module's MdLineViewModel draws them.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.Adorners.MDLines
{
    /// <summary>
    /// A stretch of a sample line between two points.
    /// </summary>
    public class VolumeBoundary
    {
        public VolumeBoundary(Point start, Point end)
        {
            Start = start;
            End = end;
        }

        public Point Start { get; private set; }

        public Point End { get; private set; }
    }

    public class SampleLineBoundary
    {
        public SampleLineBoundary(Point start, Point end, VolumeBoundary sampleVolumeBoundary,
            IEnumerable<VolumeBoundary> subVolumeBoundaries, double sampleVolumeAngle)
        {
            Start = start;
            End = end;
            SampleVolumeBoundary = sampleVolumeBoundary;
            SubVolumeBoundaries = (subVolumeBoundaries ?? Enumerable.Empty<VolumeBoundary>()).ToArray();
            SampleVolumeAngle = sampleVolumeAngle;
        }

        public Point Start { get; private set; }

        public Point End { get; private set; }

        public VolumeBoundary SampleVolumeBoundary { get; private set; }

        public VolumeBoundary[] SubVolumeBoundaries { get; private set; }

        public double SampleVolumeAngle { get; private set; }
    }

    /// <summary>
    /// The sample volume (gate) of a line: its size and its angle correction, as the pre-Doppler page sets them.
    /// </summary>
    public class SampleVolumeData
    {
        public float RoiSize { get; set; }

        public float Angle { get; set; }
    }

    public class MdLine : SychroAdorner
    {
        private readonly SampleVolumeData _sampleVolumeData = new SampleVolumeData();

        private SampleLineBoundary[] _sampleVolumeBoundaries = new SampleLineBoundary[0];

        public MdLine() : base("MdLine")
        {
        }

        public SampleVolumeData SampleVolumeData
        {
            get { return _sampleVolumeData; }
        }

        public SampleLineBoundary[] SampleVolumeBoundaries
        {
            get { return _sampleVolumeBoundaries; }
            set
            {
                _sampleVolumeBoundaries = value ?? new SampleLineBoundary[0];
                TryUpdate();
            }
        }
    }
}

namespace Alsaren.Modules.MAM
{
    using Alsaren.Models.Adorners.MDLines;

    /// <summary>
    /// A sample line of the anatomical M-mode: drawn without sub-volumes.
    /// </summary>
    public class MAMSampleLineBoundary : SampleLineBoundary
    {
        public MAMSampleLineBoundary(Point start, Point end, VolumeBoundary sampleVolumeBoundary, double sampleVolumeAngle)
            : base(start, end, sampleVolumeBoundary, null, sampleVolumeAngle)
        {
        }
    }
}
