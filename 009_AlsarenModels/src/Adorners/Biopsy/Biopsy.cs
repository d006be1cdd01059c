// Written for the build: declared nowhere in the sources. The biopsy guide of the probe's biopsy kit: its centre
// line and the two tolerance lines beside it (each from the skin line to the image's depth), and that depth, as
// the render module's BiopsyViewModel spaces its ticks along them.
using System;
using System.Windows;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.Adorners.Biopsy
{
    public class Biopsy : SychroAdorner
    {
        public Biopsy() : base("Biopsy")
        {
            CenterLinePoints = LeftLinePoints = RightLinePoints = Tuple.Create(new Point(), new Point());
        }

        public double Depth { get; set; }

        public Tuple<Point, Point> CenterLinePoints { get; set; }

        public Tuple<Point, Point> LeftLinePoints { get; set; }

        public Tuple<Point, Point> RightLinePoints { get; set; }
    }
}
