using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Models.Zoom.Rois;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.View.Adorners.Rois;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The zoom box on a convex image, as the visual area shows it once its view model is active (made by the
    /// start's adorner factory over the live image's tissue area): the box is the sector between its two depths, the
    /// space it may move in is drawn beside it and follows that space when it changes; with no physical
    /// coordinates yet nothing is drawn.
    /// </summary>
    [Collection("Foundation statics")]
    public class RoiOverlayTests : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();
        private readonly ConvexZoomRoi _roi = new ConvexZoomRoi { Radius = 40, StartAngle = -0.3, EndAngle = 0.3, TopDepth = 20, BottomDepth = 60, IsVisible = true };
        private readonly TissueViewPort _viewPort;

        public RoiOverlayTests()
        {
            _shipped.Start();
            _roi.ZoomSpace.Radius = 40;
            _roi.ZoomSpace.StartAngle = -0.6;
            _roi.ZoomSpace.EndAngle = 0.6;
            _roi.ZoomSpace.BottomDepth = 150;
            _viewPort = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual.VisualAreas.OfType<TissueArea>().First().ViewPort;
        }

        public void Dispose() => _shipped.Dispose();

        /// <summary>As the visual area's view model makes the view model of an adorner added to its area.</summary>
        private ConvexZoomRoiViewModel ViewModel() => (ConvexZoomRoiViewModel)ServiceManager.Instance.GetService<IRenderService>().AdornerFactory
            .CreateVisualAreaAdornerViewModel(_roi, ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual, _viewPort);

        [Fact]
        public void TheZoomBoxShowsAsItsSectorAndFollowsItsZoomSpace()
        {
            // The image's convex coordinates, as the scan reports them.
            _viewPort.RegisterPhysicalCoordinate(new ConvexTissuePhysicalCoordinate(null), true);
            var viewModel = ViewModel();
            viewModel.IsActive = true;

            var box = (Modules.RenderModule.View.Adorners.Geometries.Sector)viewModel.Data;
            Assert.Equal(60, box.TopRadius, 6);
            Assert.Equal(100, box.BottomRadius, 6);
            Assert.Equal(190, viewModel.ZoomSpace.BottomRadius, 6);

            _roi.ZoomSpace.BottomDepth = 100;
            _roi.ZoomSpace.RoiType = Alsaren.Models.Adorners.Rois.RoiType.Waveform;
            Assert.Equal(140, viewModel.ZoomSpace.BottomRadius, 6);
        }

        [Fact]
        public void NothingIsDrawnBeforeTheImageHasPhysicalCoordinates()
        {
            var viewModel = ViewModel();
            viewModel.IsActive = true;

            Assert.Null(viewModel.Data);
            Assert.Equal(0, viewModel.ZoomSpace.BottomRadius);
        }
    }
}
