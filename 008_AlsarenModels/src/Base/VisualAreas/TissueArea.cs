/*
 * Tissue area that creates its own viewport, plus a flow area and a time-motion area on the same
 * visual.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.Base.VisualAreas
{
	public class TissueArea : VisualArea<TissueViewPort>, ITissueArea
	{
		public FlowArea FlowArea { get; private set; }
		public TimeMotionArea TimeMotionArea { get; private set; }

		public TissueArea(IVisual visual) : base(visual)
		{
			VisualAreaType = VisualAreaTypeEnum.Tissue;
			ViewPort = new TissueViewPort(this);

			// FlowArea copies ViewPort in its constructor, so the viewport has to be assigned
			// first.
			FlowArea = new FlowArea(this);
			TimeMotionArea = new TimeMotionArea(visual);
		}
	}
}
