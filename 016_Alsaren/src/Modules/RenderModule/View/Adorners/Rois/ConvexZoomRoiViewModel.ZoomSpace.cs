// Written for the build: the part of the partial ConvexZoomRoiViewModel the sources lack, the handler its
// other part subscribes to the zoom space: the space's sector, drawn by ConvexZoomRoiView.
using System;
using Alsaren.Models.Adorners.Rois.RoiBoundaryGenerators;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public partial class ConvexZoomRoiViewModel
    {
        private void OnConvexRoiZoomSpaceChanged(object sender, EventArgs e)
        {
            if (!IsVisible || ViewPort.Physical == null || ViewPort.Physical is EmptyPhysicalCoordinate)
            {
                return;
            }

            var space = Adorner.ZoomSpace;
            var boundary = space.Components.GetBoundaryGenerator<IRoiBoundaryGenerator>().Generate(ViewPort, space) as ConvexRoiBoundary;
            ZoomSpace = boundary == null
                ? Sector.Empty
                : new Sector(boundary.TopLeft, boundary.TopRight, boundary.BottomLeft, boundary.BottomRight,
                    boundary.TopRadius, boundary.BottomRadius, boundary.InvertDirection, space.RoiType);
            RaisePropertyChanged(() => ZoomSpace);
        }
    }
}
