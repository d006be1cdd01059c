// Written for the build: declared nowhere in the sources. The zoom boxes: a ROI framing the part of the image to
// zoom, and the space it may move in (the render module's zoom ROI view models draw both).
using Alsaren.Models.Adorners.Rois;

namespace Alsaren.Models.Zoom.Rois
{
    public class LinearZoomRoi : LinearRoi
    {
        public LinearZoomRoi() : base("LinearZoomRoi")
        {
            ZoomSpace = new LinearRoi();
        }

        public LinearRoi ZoomSpace { get; private set; }
    }

    public class ConvexZoomRoi : ConvexRoi
    {
        public ConvexZoomRoi() : base("ConvexZoomRoi")
        {
            ZoomSpace = new ConvexRoi();
        }

        public ConvexRoi ZoomSpace { get; private set; }
    }
}
