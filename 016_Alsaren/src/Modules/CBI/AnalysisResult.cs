// Written for the build: declared nowhere in the sources. One result of the contrast (CBI) time-intensity
// analysis, as the analysis chart reads it: the region's colour (Indicator, the colour its region is drawn in on
// the image), the measured curve (RawPoints: X the time in seconds, Y the intensity) and the curve fitted to it
// (FitPoints). The analysis that produces it belongs to the acquisition engine, which is not here.
using System.Windows;
using System.Windows.Media;

namespace Alsaren.Modules.CBI
{
    public class AnalysisResult
    {
        public AnalysisResult(Brush indicator, Point[] rawPoints, Point[] fitPoints)
        {
            Indicator = indicator;
            RawPoints = rawPoints;
            FitPoints = fitPoints;
        }

        public Brush Indicator { get; private set; }

        public Point[] RawPoints { get; private set; }

        public Point[] FitPoints { get; private set; }
    }
}
