using Alsaren.Acq;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its callers: the probe the probe manager makes for a probe type when no
    /// CreateProbeHandler makes another kind.
    /// </summary>
    public class GeneralProbe : Probe
    {
        public GeneralProbe(ProbeTypeInfo probeTypeInfo, PhysicalProbeId ttCode)
            : base(probeTypeInfo, ttCode)
        {
        }
    }
}
