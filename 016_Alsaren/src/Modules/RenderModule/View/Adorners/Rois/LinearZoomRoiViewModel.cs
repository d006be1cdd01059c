/*
 * Keeps a Rectangle for a linear zoom ROI's zoom space in view coordinates. While the ROI is
 * active, it follows the zoom space's Updated event, and it also recomputes after viewport
 * changes. It does either only while visible.
 */
using Alsaren.Models.Adorners.Rois.RoiBoundaryGenerators;
using Alsaren.Models.Zoom.Rois;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using System;

using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public class LinearZoomRoiViewModel : LinearRoiViewModelBase<LinearZoomRoi>
    {
        public Rectangle ZoomSpace { get; private set; }

        public LinearZoomRoiViewModel(LinearZoomRoi flowRoi,IViewPort viewPort)
            : base(flowRoi,viewPort)
        {

        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Subscribes on activation and computes at once; unsubscribes on deactivation so an
            // inactive ROI ignores zoom updates.
            if(IsActive)
            {
                Adorner.ZoomSpace.Updated += OnRoiZoomSpaceChanged;
                OnRoiZoomSpaceChanged(Adorner.ZoomSpace,EventArgs.Empty);
            }
            else
            {
                Adorner.ZoomSpace.Updated -= OnRoiZoomSpaceChanged;
            }
        }

        void OnRoiZoomSpaceChanged(object sender, EventArgs e)
        {
            if(IsVisible)
            {
                var space = Adorner.ZoomSpace;
                // The generator's result is cast to LinearRoiBoundary, so a generator that returns
                // another type throws InvalidCastException here.
                var boundary = (LinearRoiBoundary)space.Components.GetBoundaryGenerator<IRoiBoundaryGenerator>().Generate(ViewPort, space);
                ZoomSpace = new Rectangle(boundary.TopLeft, boundary.TopRight, boundary.BottomLeft, boundary.BottomRight, space.RoiType);
                RaisePropertyChanged(() => ZoomSpace);
            }
        }

        protected override void OnUpdate(bool viewPortChanged)
        {
            base.OnUpdate(viewPortChanged);
            // The boundary is generated against the viewport, so a viewport change needs a rebuild
            // even without a zoom update.
            if(viewPortChanged)
            {
                OnRoiZoomSpaceChanged(Adorner.ZoomSpace,EventArgs.Empty);  
            }
        }
    }
}
