/*
 * Time-motion area whose area type follows the current mode.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.Base.VisualAreas
{
	public class TimeMotionArea : VisualArea<TimeMotionViewPort>
	{
		public TimeMotionArea(IVisual visual, int index = 0) : base(visual)
		{
		    ViewPort = new TimeMotionViewPort(this);
			VisualAreaType = VisualAreaTypeEnum.TimeMotion;
            if (index != 0)
            {
                // A non-zero index offsets the Id, so index 2 adds 2, while the default 0 keeps it
                // unchanged.
                Id += index;
            }
		}

        protected override void OnModeChanged()
        {
            // Doppler is tested first, so a mode implementing both interfaces counts as Doppler.
            // The type is set before the base handler runs.
            if (this.Mode is IDopplerTimeMotion)
            {
                VisualAreaType = VisualAreaTypeEnum.DopplerTimeMotion;
            }
            else if (this.Mode is ITissueTimeMotion)
            {
                VisualAreaType = VisualAreaTypeEnum.TissueTimeMotion;
            }
            else
            {
                VisualAreaType = VisualAreaTypeEnum.TimeMotion;
            }
            base.OnModeChanged();
        }
	}
}
