// Written for the build: declared nowhere in the sources. The centre line of a tissue image: a vertical line down
// the middle of the view port's region, from its top to its bottom (the render module's CenterLineViewModel
// puts the depth ticks along it).
using Alsaren.Models.Adorners.ScaleBars;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.ViewPorts;
using System.Windows;

namespace Alsaren.Models.Adorners.CenterLines
{
    public class CenterLine : SychroAdorner
    {
        public CenterLine() : base("CenterLine")
        {
        }

        public ScaleBarProfile GenerateProfile(IViewPort viewPort)
        {
            var region = viewPort.Region;
            var x = (region.Left + region.Right) / 2;
            return new ScaleBarProfile(new Point(x, region.Top), new Point(x, region.Bottom), viewPort.YUnit);
        }
    }
}
