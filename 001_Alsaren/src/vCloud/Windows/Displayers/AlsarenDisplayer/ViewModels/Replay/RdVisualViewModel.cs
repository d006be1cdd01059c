/*
 * Extends VisualViewModel so that updating the visual also shows each visual area only when its
 * viewport exists and reports PhysicalCoordinateReady.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Replay
{
    /// <summary>
    /// 视觉对象ViewModel
    /// </summary>
    public class RdVisualViewModel : VisualViewModel
    {
        /// <summary>
        /// 视觉对象
        /// </summary>
        public RdVisualViewModel(IScanImageViewModel owner, ReferenceAreaEnum area)
            : base(owner, area)
        {
        }

        /// <summary>
        /// 更新视觉对象
        /// </summary>
        public void UpdateRdVisual(IVisual visual)
        {
            UpdateVisual(visual);

            foreach (VisualAreaViewModel visualAreaVM in VisualAreas)
            {
                IViewPort viewPort = visualAreaVM.VisualArea.ViewPort;
                // A null viewport counts as not ready, so that area stays hidden. The loop runs
                // after UpdateVisual so that it works on the areas once the new visual has been
                // applied.
                visualAreaVM.IsVisible = (viewPort != null)
                    ? viewPort.PhysicalCoordinateReady : false;
            }
        }
    }
}
