/*
 * Flow area that reuses its tissue area's visual and the same viewport object instead of creating
 * its own.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.Base.VisualAreas
{
	public class FlowArea : VisualArea<TissueViewPort>
	{
		public FlowArea(TissueArea tissueArea) : base(tissueArea.OriginalVisual)
		{
			VisualAreaType = VisualAreaTypeEnum.Flow;

			ViewPort = tissueArea.ViewPort;
		}
	}
}
