using System.Windows;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Modules.RenderModule.View.Adorners.Geometries
{
    /// <summary>
    /// The ECG trace as drawn: its points, the baseline's height, the frame shown, the heart rate, the cine range and
    /// the trigger marks.
    /// </summary>
    public class ECGTraceGeometry : IAdornerGeometry
    {
        public ECGTraceGeometry(Point[] tracePoints, double baseLine, int currentFrameIndex, int heartRate, int cineStart,
            int cineEnd, Point[] trigPositions)
        {
            TracePoints = tracePoints;
            BaseLine = baseLine;
            CurrentFrameIndex = currentFrameIndex;
            HeartRate = heartRate;
            CineStart = cineStart;
            CineEnd = cineEnd;
            TrigPositions = trigPositions;
        }

        public Point[] TracePoints { get; private set; }

        public double BaseLine { get; private set; }

        public int CurrentFrameIndex { get; private set; }

        public int HeartRate { get; private set; }

        public int CineStart { get; private set; }

        public int CineEnd { get; private set; }

        public Point[] TrigPositions { get; private set; }
    }
}
