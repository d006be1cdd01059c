/*
 * Describes a Doppler-typed area on the tissue area's visual. It reuses that tissue area's view
 * port instead of creating one, so both areas map points through the same view port.
 */
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.Base.VisualAreas
{
    public class FlowArea : VisualArea<TissueViewPort>
    {
        public FlowArea(TissueArea tissueArea)
            : base(tissueArea.OriginalVisual)
        {
            VisualAreaType = VisualAreaTypeEnum.Doppler;
            ViewPort = tissueArea.ViewPort;
        }

        
    }
}
