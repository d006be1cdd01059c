/*
 * Tissue viewport that starts on the shared empty coordinate and rebuilds its coordinate only when
 * the area's new mode uses a probe of a different family. On such a ModeChanged it clears the
 * available list and asks the probe for a tissue coordinate, or takes the empty one for a null
 * mode. It then resets that coordinate and registers it.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.ViewPorts
{
    public class LorvizoTissueViewPort : ViewPort<LorvizoTissueArea, ITissuePhysicalCoordinate>
    {
        private IMode _mode;
        public LorvizoTissueViewPort(LorvizoTissueArea visualArea, Unit xUnit, Unit yUnit)
            : base(visualArea, xUnit, yUnit)
        {
            // Until the first mode arrives, the viewport exposes the empty coordinate rather than
            // none.
            this._availablePhysicals.Add(EmptyPhysicalCoordinate.PhysicalCoordinate);
            this._physical = EmptyPhysicalCoordinate.PhysicalCoordinate;

            visualArea.ModeChanged += this.OnModeChanged;
        }

        private void OnModeChanged(object sender, System.EventArgs e)
        {
            // Switching between two modes whose probes share a family name returns here, so _mode
            // keeps the earlier mode and the current coordinate stays.
            if (this.SamePhysicalType(this._mode, this.VisualArea.Mode)) return;
            this._mode = this.VisualArea.Mode;

            var mode = this.VisualArea.Mode;
            var generated = mode == null
                ? EmptyPhysicalCoordinate.PhysicalCoordinate
                : mode.Probe.GeneratePhysicalCoordinate(mode) as ITissuePhysicalCoordinate;
            if (generated == null)
                throw new System.NullReferenceException("Generate physical coordinate for TissueViewPort failed!");

            this._availablePhysicals.Clear();
            generated.Reset();
            this.RegisterPhysicalCoordinate(generated, true);
        }

        private bool SamePhysicalType(IMode mode, IMode newMode)
        {
            if (mode == null && newMode == null) return true;
            // Past this check both modes are non-null; the probe checks repeat the same pattern
            // one level down.
            if ((mode == null) != (newMode == null)) return false;
            var probe = mode.Probe;
            var newProbe = newMode.Probe;
            if (probe == null && newProbe == null) return true;
            if ((probe == null) != (newProbe == null)) return false;
            return probe.TypeInfo.FamilyName == newProbe.TypeInfo.FamilyName;
        }
    }
}
