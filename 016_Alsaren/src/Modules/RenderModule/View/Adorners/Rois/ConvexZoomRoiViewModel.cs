/*
 * Ties the convex zoom ROI view model to the adorner's ZoomSpace object. It subscribes to
 * ZoomSpace.Updated only while the view model is active, and calls the handler once on activation
 * so it catches up with the current state. After a base update caused by a viewport change, the
 * handler runs again. ZoomSpace has a private setter, so changes come only from within this class.
 */
using System;
using System.Linq.Expressions;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Zoom.Rois;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public partial class ConvexZoomRoiViewModel : ConvexRoiViewModelBase<ConvexZoomRoi>
    {
        public ConvexZoomRoiViewModel(ConvexZoomRoi convexRoi, IViewPort viewPort)
            : base(convexRoi, viewPort)
        {
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                // The subscription follows IsActive; without the matching removal below, an
                // inactive view model would keep receiving updates.
                Adorner.ZoomSpace.Updated += OnConvexRoiZoomSpaceChanged;
                // Called immediately because Updated only reports later changes.
                OnConvexRoiZoomSpaceChanged(Adorner.ZoomSpace, EventArgs.Empty);
            }
            else
            {
                Adorner.ZoomSpace.Updated -= OnConvexRoiZoomSpaceChanged;
            }
        }

        public Sector ZoomSpace { get; private set; }

        /// <summary>
        /// Data is rebuilt by the base first, and the zoom handler is rerun only when the viewport
        /// changed.
        /// </summary>
        protected override void OnUpdate(bool viewPortChanged)
        {
            base.OnUpdate(viewPortChanged);
            if (viewPortChanged)
            {
                OnConvexRoiZoomSpaceChanged(Adorner.ZoomSpace, EventArgs.Empty);
            }
        }
    }
}
