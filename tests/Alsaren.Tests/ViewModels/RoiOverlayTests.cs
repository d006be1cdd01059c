using System;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Zoom.Rois;
using Alsaren.Modules.RenderModule.View.Adorners.Rois;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The zoom box on a convex image, as the visual area shows it once its view model is active: the
    /// box is the sector between its two depths, the space it may move in is drawn beside it and
    /// follows that space when it changes; with no physical coordinates yet nothing is drawn.
    /// </summary>
    public class RoiOverlayTests
    {
        private static IViewPort ViewPort(IPhysicalCoordinate physical) =>
            new InterfaceDouble<IViewPort>().Answer("Physical", physical).Object;

        private static ConvexZoomRoi ZoomBox()
        {
            var roi = new ConvexZoomRoi { Radius = 40, StartAngle = -0.3, EndAngle = 0.3, TopDepth = 20, BottomDepth = 60, IsVisible = true };
            roi.ZoomSpace.Radius = 40;
            roi.ZoomSpace.StartAngle = -0.6;
            roi.ZoomSpace.EndAngle = 0.6;
            roi.ZoomSpace.BottomDepth = 150;
            return roi;
        }

        [Fact]
        public void TheZoomBoxShowsAsItsSectorAndFollowsItsZoomSpace()
        {
            var roi = ZoomBox();
            var viewModel = new ConvexZoomRoiViewModel(roi, ViewPort(new InterfaceDouble<IPhysicalCoordinate>().Object)) { IsActive = true };

            var box = (Modules.RenderModule.View.Adorners.Geometries.Sector)viewModel.Data;
            Assert.Equal(60, box.TopRadius, 6);
            Assert.Equal(100, box.BottomRadius, 6);
            Assert.Equal(190, viewModel.ZoomSpace.BottomRadius, 6);

            roi.ZoomSpace.BottomDepth = 100;
            roi.ZoomSpace.RoiType = Alsaren.Models.Adorners.Rois.RoiType.Waveform;
            Assert.Equal(140, viewModel.ZoomSpace.BottomRadius, 6);
        }

        [Fact]
        public void NothingIsDrawnBeforeTheImageHasPhysicalCoordinates()
        {
            var viewModel = new ConvexZoomRoiViewModel(ZoomBox(), ViewPort(EmptyPhysicalCoordinate.PhysicalCoordinate)) { IsActive = true };

            Assert.Null(viewModel.Data);
            Assert.Equal(0, viewModel.ZoomSpace.BottomRadius);
        }
    }
}
