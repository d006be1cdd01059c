using System.Collections.Generic;
using System.Linq;
using Alsaren.DataTypes;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// Written for the start, which hands it to the render service (nothing in the sources
    /// implemented ICrossRegionPointConverter). Linked areas of one mode type share the logical
    /// (physical-unit) coordinates of their mode, so a point keeps its logical value in the other
    /// area and takes that area's units; the screen position is the logical point through the
    /// area's viewport.
    /// </summary>
    public class CrossRegionPointConverter : ICrossRegionPointConverter
    {
        public DPoint ToScreen(IVisualArea sourceArea, DPoint logicalPoint)
        {
            return sourceArea.ViewPort.ConvertBack(logicalPoint);
        }

        public PointInfo ToArea(PointInfo point, IVisualArea targetArea)
        {
            if (targetArea == point.VisualArea)
            {
                return point;
            }
            return new PointInfo(targetArea, point.Action, point.LeftButtonPressed, point.LogicPoint, point.PhyPoint,
                point.ContainerBound, targetArea.ViewPort.XUnit, targetArea.ViewPort.YUnit, point.OriginalSource,
                point.DragItem, point.PixelPerX, point.PixelPerY);
        }

        public IEnumerable<DPoint> ToArea(IVisualArea sourceArea, IEnumerable<DPoint> logicalPoints, IVisualArea targetArea)
        {
            return logicalPoints.ToList();
        }
    }
}
