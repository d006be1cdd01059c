// Written for the build: declared nowhere in the sources. The colour bars shown beside an image (grey map, flow
// map with its velocity range, elastography strength), with the members the render module's view models read:
// the bar's fill, its bounds and origin, and for the flow bar its top and bottom values and their unit.
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.Adorners.ColorBars
{
    public abstract class ColorBar : SychroAdorner
    {
        private Brush _fill;
        private Rect _bounds;
        private Point _origin;

        protected ColorBar(string name) : base(name)
        {
        }

        public Brush Fill
        {
            get { return _fill; }
            set
            {
                _fill = value;
                TryUpdate();
            }
        }

        public Rect Bounds
        {
            get { return _bounds; }
            set
            {
                _bounds = value;
                TryUpdate();
            }
        }

        public Point Origin
        {
            get { return _origin; }
            set
            {
                _origin = value;
                TryUpdate();
            }
        }
    }

    public class TissueColorBar : ColorBar
    {
        public TissueColorBar() : base("TissueColorBar")
        {
        }
    }

    public class EIStrengthColorBar : ColorBar
    {
        public EIStrengthColorBar() : base("EIStrengthColorBar")
        {
        }
    }

    public class FlowColorBar : ColorBar, IFlowColorBar
    {
        public FlowColorBar() : base("FlowColorBar")
        {
        }

        public string Max { get; set; }

        public string Min { get; set; }

        public Unit Unit { get; set; }
    }
}
