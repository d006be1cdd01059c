/*
 * Builds the TGC bar geometry from the model's gain values and the view port's depth range. Each
 * value becomes one point: the value itself is the X, and its index spaced evenly over the depth
 * range is the Y.
 */
namespace Alsaren.Modules.RenderModule.View.Adorners.TgcBars
{
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Windows;
    using Alsaren.Infrastructure;
    using Alsaren.Models.Adorners.TgcBars;
    using Alsaren.Models.Base.Functions;
    using Alsaren.Models.Base.ViewPorts;
    using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

    public class TgcBarViewModel : SychroAdornerViewModel<TgcBar>
    {
        public IAdornerGeometry Geometry { get; private set; }

        public TgcBarViewModel(TgcBar tgcBar, IViewPort viewPort)
            : base(tgcBar, viewPort)
        {
        }


        protected override void OnUpdate(bool viewPortChanged)
        {

            Geometry = CalculateGeometry(ViewPort);
            RaisePropertyChanged(() => Geometry);
        }

        private IAdornerGeometry CalculateGeometry(IViewPort viewPort)
        {
            // Requires the view port's physical coordinates to be ITissuePhysicalCoordinate.
            var vp = (ITissuePhysicalCoordinate)viewPort.Physical;

            double depthEnd = vp.DepthEnd;
            double depthStart = vp.DepthStart;

            var gatePoints = new List<TgcBarPoint>();

            var readOnlyList = Adorner.ValuesCollection;

            // The number of slots comes from product configuration with a default of 8, which
            // makes the last index 7.
            int maxIndex = ResourceManager.GetValue("Product-GeneralSpecification", "MaxTGCSlots", 8) - 1;
            for (int i = 0; i < readOnlyList.Count; i++)
            {
                double value = readOnlyList[i];
                // For example, depth 0 to 140 with maxIndex 7 spaces points 20 apart, so index 3
                // gets Y = 60.
                gatePoints.Add(new TgcBarPoint(new Point(value, (depthEnd - depthStart) / maxIndex * i)));
            }

            return new TgcBarGeometry(gatePoints.ToArray());
        }
    }
}
