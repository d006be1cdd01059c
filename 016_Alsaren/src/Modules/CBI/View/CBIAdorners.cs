// Written for the build: declared nowhere in the sources. The contrast (CBI) overlays on an image, with the members
// their view models read: the time since the contrast injection and the countdown to the automatic save (seconds),
// and the analysis regions the user draws (a freehand curve traced while drawing, or a rectangle between two
// points), each in the colour of its curve in the analysis chart. They sit in the views' own namespace, where the
// region view model's RectRegion is looked up before the view port's RectRegion.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Modules.CBI.View
{
    public class CBITimeMark : SychroAdorner
    {
        public CBITimeMark() : base("CBITimeMark")
        {
        }

        public double Time { get; set; }
    }

    public class AutoSaveCountdownMark : SychroAdorner
    {
        public AutoSaveCountdownMark() : base("AutoSaveCountdownMark")
        {
        }

        public double Countdown { get; set; }
    }

    public class CurveRegion : SychroAdorner
    {
        public CurveRegion() : base("CurveRegion")
        {
            TracePoints = new ReadOnlyObservableCollection<Point>(new ObservableCollection<Point>());
        }

        public ReadOnlyObservableCollection<Point> TracePoints { get; private set; }

        public Brush Indicator { get; set; }

        public bool DrawingMode { get; set; }
    }

    public class RectRegion : SychroAdorner
    {
        public RectRegion() : base("RectRegion")
        {
        }

        public Brush Indicator { get; set; }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }
    }
}
