/*
 * Keeps the time-motion viewport's physical coordinate in step with its area's mode. The
 * constructor subscribes to the area's ModeChanged. Each change drops the registered coordinates
 * and builds a new one from the mode's probe, or takes the shared empty coordinate when the mode
 * is null. It then resets the new coordinate and registers it.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ViewPorts;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.ViewPorts
{
    public class LorvizoTimeMotionViewPort : ViewPort<LorvizoTimeMotionArea, ITimeMotionPhysicalCoordiante>
    {
        public LorvizoTimeMotionViewPort(LorvizoTimeMotionArea visualArea, Unit xUnit, Unit yUnit)
            : base(visualArea, xUnit, yUnit)
        {
            visualArea.ModeChanged += this.OnModeChanged;
        }

        private void OnModeChanged(object sender, System.EventArgs e)
        {
            this.ResetPhysicalCoordinates();

            var mode = this.VisualArea.Mode;
            var generated = mode == null
                ? EmptyPhysicalCoordinate.PhysicalCoordinate
                : mode.Probe.GeneratePhysicalCoordinate(mode) as ITimeMotionPhysicalCoordiante;
            // A probe result that is not a time-motion coordinate becomes null through the as
            // cast, and the update stops here.
            if (generated == null)
                throw new System.NullReferenceException("Generate physical coordinate for TimeMotionViewPort failed!");

            generated.Reset();
            this.RegisterPhysicalCoordinate(generated, true);
        }
    }
}
