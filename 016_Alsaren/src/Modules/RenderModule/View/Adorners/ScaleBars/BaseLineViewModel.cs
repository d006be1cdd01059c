/*
 * Turns a BaseLine model into a drawable line: on every update it asks the adorner for a profile
 * against the view port and publishes the result as a Line Geometry.
 */
namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    using System.Linq.Expressions;
    using System.Windows;
    using Alsaren.Models.Base.Functions;
    using Alsaren.Models.Base.ViewPorts;
    using Alsaren.Models.Adorners.ScaleBars;
    using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

    public class BaseLineViewModel : SychroAdornerViewModel<BaseLine>
    {
        public IAdornerGeometry Geometry { get; private set; }

        public BaseLineViewModel(BaseLine baseLine, IViewPort viewPort)
            : base(baseLine, viewPort)
        {
        }

        protected override void OnUpdate(bool viewPortChanged)
        {
            // ViewPort must be a TimeMotionViewPort or the cast throws; the base class catches and
            // logs that. Only the first two profile points are used.
            Point[] points = Adorner.GenerateProfile((TimeMotionViewPort)ViewPort);
            Geometry = new Line(points[0], points[1]);
            RaisePropertyChanged(() => Geometry);
        }
    }
}
