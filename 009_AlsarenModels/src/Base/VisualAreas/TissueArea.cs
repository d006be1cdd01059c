/*
 * Describes a tissue-typed area that creates its own view port, plus a flow area sharing that view
 * port and a time-motion area with index 0 on the same visual.
 */
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.VisualAreas
{
    public class TissueArea : VisualArea<TissueViewPort>,ITissueArea
    {
        public FlowArea FlowArea { get; private set; }

        public TimeMotionArea TimeMotionArea { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TissueArea(IVisual visual)
            : base(visual)
        {
            VisualAreaType = VisualAreaTypeEnum.Tissue;
            ViewPort = new TissueViewPort(this);
            // ViewPort must be set before this line, because FlowArea copies it in its
            // constructor.
            FlowArea = new FlowArea(this);
            TimeMotionArea = new TimeMotionArea(visual);
        }
    }

}
