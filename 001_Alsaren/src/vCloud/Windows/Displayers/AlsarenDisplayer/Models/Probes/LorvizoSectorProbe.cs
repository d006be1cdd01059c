/*
 * Sector probe that adds nothing to LorvizoConvexProbe, so it behaves and type-checks as a convex
 * probe.
 */
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Probes
{
    public class LorvizoSectorProbe : LorvizoConvexProbe
    {
        public LorvizoSectorProbe(IProbeManager manager, ProbeTypeInfo probeTypeInfo)
            : base(manager, probeTypeInfo)
        {
        }
    }
}
