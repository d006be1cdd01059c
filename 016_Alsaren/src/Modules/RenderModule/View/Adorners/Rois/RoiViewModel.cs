using Alsaren.Infrastructure.Utilities.Events;
using Alsaren.Models.Adorners.Rois;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.IO;
using Alsaren.Models.Roi.Domains;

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
