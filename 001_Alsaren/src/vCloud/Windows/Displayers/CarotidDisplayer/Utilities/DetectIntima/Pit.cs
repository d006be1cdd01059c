/*
 * Describes a pit by its width, its begin and end heights, whether it faces upward, and its edge
 * points.
 */
using System.Drawing;
using vCloud.Windows.Displayers.CarotidDisplayer.MathTools;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    public struct Pit {
        public int PitWidth;
        public int PitHeightBegin;
        public int PitHeightEnd;
        public bool IsUpward;
        public Point[] PitEdgePoints;
    }
}
