using Alsaren.Acq;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.SpecificImpl.Probes
{
    // Written from their callers (the touch panel offers TView, steering and angle controls by the probe's
    // kind): the probes of a linear, convex and sector (phased) array. The probe manager's CreateProbeHandler
    // makes them; without one it makes a GeneralProbe, which is none of these kinds.

    public class LinearProbe : Probe
    {
        public LinearProbe(ProbeTypeInfo probeTypeInfo, PhysicalProbeId ttCode)
            : base(probeTypeInfo, ttCode)
        {
        }
    }

    public class ConvexProbe : Probe
    {
        public ConvexProbe(ProbeTypeInfo probeTypeInfo, PhysicalProbeId ttCode)
            : base(probeTypeInfo, ttCode)
        {
        }
    }

    public class SectorProbe : Probe
    {
        public SectorProbe(ProbeTypeInfo probeTypeInfo, PhysicalProbeId ttCode)
            : base(probeTypeInfo, ttCode)
        {
        }
    }
}
