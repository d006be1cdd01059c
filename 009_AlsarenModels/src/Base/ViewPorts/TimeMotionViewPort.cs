/*
 * View port measured in seconds on X and no unit on Y that, on each mode change of its area,
 * discards all registered coordinates and registers a freshly generated, reset time-motion
 * coordinate.
 */
using System;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.ViewPorts
{
	public class TimeMotionViewPort : ViewPort<TimeMotionArea, ITimeMotionPhysicalCoordiante>
	{
		public TimeMotionViewPort(TimeMotionArea visualArea) : base(visualArea, Unit.s, Unit.None)
		{
			visualArea.ModeChanged += OnModeChanged;
		}

		private void OnModeChanged(object sender, EventArgs e)
		{
			// Physical is set to null first, so a change event can fire twice: once for null,
			// again on registration.
			ResetPhysicalCoordinates();
			ITimeMotionPhysicalCoordiante timeMotionPhysicalCoordiante;
			IMode mode = VisualArea.Mode;
			if (mode == null)
			{
				timeMotionPhysicalCoordiante = EmptyPhysicalCoordinate.PhysicalCoordinate;
			}
			else
			{
				timeMotionPhysicalCoordiante = mode.Probe.GeneratePhysicalCoordinate(mode) as ITimeMotionPhysicalCoordiante;
			}
			// A probe coordinate that is not time-motion arrives here as null and throws.
			if (timeMotionPhysicalCoordiante == null)
			{
				throw new NullReferenceException("Generate physical coordinate for TimeMotionViewPort failed!");
			}
			timeMotionPhysicalCoordiante.Reset();
			RegisterPhysicalCoordinate(timeMotionPhysicalCoordiante, true);
		}
	}
}
