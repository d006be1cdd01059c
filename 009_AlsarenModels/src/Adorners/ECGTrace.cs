// Written for the build: declared nowhere in the sources. The ECG trace shown under an image: its points, the
// base line's height, the frame shown, the heart rate, the cine range and the trigger marks (the ECG module
// fills them; the render module's ECGTraceViewModel draws them).
using System.Windows;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Modules.ECG.Adorners
{
    public class ECGTrace : SychroAdorner
    {
        public ECGTrace() : base("ECGTrace")
        {
            TracePoints = new Point[0];
            TrigPositions = new Point[0];
        }

        public Point[] TracePoints { get; set; }

        public double BaseLine { get; set; }

        public int CurrentFrameIndex { get; set; }

        public int HeartRate { get; set; }

        public int CineStart { get; set; }

        public int CineEnd { get; set; }

        public Point[] TrigPositions { get; set; }
    }
}
