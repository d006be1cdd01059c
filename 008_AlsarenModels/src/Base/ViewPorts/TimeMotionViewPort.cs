/*
 * Viewport for a time-motion area that rebuilds its physical coordinate on every mode change. It
 * uses the empty coordinate when no mode is set, and otherwise the coordinate the probe generates
 * for the mode. Any generated coordinate that is not time-motion ends in a NullReferenceException.
 */
using System;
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
            ResetPhysicalCoordinates();

            ITimeMotionPhysicalCoordiante newPhysical;
            var mode = VisualArea.Mode;
            if (mode == null)
            {
                newPhysical = EmptyPhysicalCoordinate.PhysicalCoordinate;
            }
            else
            {
                // A coordinate that is not an ITimeMotionPhysicalCoordiante becomes null through
                // the as cast and is reported by the throw below.
                newPhysical = mode.Probe.GeneratePhysicalCoordinate(mode) as ITimeMotionPhysicalCoordiante;
            }
            if (newPhysical == null)
            {
                throw new NullReferenceException("Generate physical coordinate for TimeMotionViewPort failed!");
            }
            newPhysical.Reset();
            RegisterPhysicalCoordinate(newPhysical, true);
        }
    }
}
