/*
 * Serves a Lorvizo probe with no mode-specific mapping: whatever mode is passed, null included, it
 * returns the shared empty physical coordinate.
 */
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.ViewPorts;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Probes
{
    public class LorvizoProbe : Probe
    {
        public LorvizoProbe(IProbeManager manager, ProbeTypeInfo probeTypeInfo)
            : base(probeTypeInfo)
        { }

        public override IPhysicalCoordinate GeneratePhysicalCoordinate(IMode mode)
        {
            return EmptyPhysicalCoordinate.PhysicalCoordinate;
        }
    }
}
