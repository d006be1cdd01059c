/*
 * Abstract base for ROI view models over any Roi type, holding the geometry that subclasses
 * publish in Data for their views.
 */
using Alsaren.Models.Adorners.Rois;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.IO;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public abstract class RoiViewModel<T> : SychroAdornerViewModel<T> where T:Roi
    {
        public IAdornerGeometry Data { get; protected set; }


        protected RoiViewModel(T roi,IViewPort viewPort)
            : base(roi,viewPort)
        {
        }
    }

    
}
