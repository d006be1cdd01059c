/*
 * Maps a probe's physical shape to a type name, and creates the matching Lorvizo probe class from
 * such a name. As a result, GetRdProbe(GetRdProbeType(p), ...) yields the class that fits p's
 * shape.
 */
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Probes
{
    public class LorvizoProbeTypes
    {
        public static string GetRdProbeType(IProbe probe)
        {
            if (probe != null)
            {
                // A null probe, or a shape other than these three, falls through to "Unknown".
                if (probe.ProbePhysical == ProbePhysicalEnum.Sector)
                    return "Sector";
                else if(probe.ProbePhysical == ProbePhysicalEnum.Convex)
                    return "Convex";
                else if(probe.ProbePhysical == ProbePhysicalEnum.Linear)
                    return "Linear";
            }
            return "Unknown";
        }
        /// <summary>
        /// Matching is exact and case-sensitive. Any other string, including null or "Unknown",
        /// falls through to a plain LorvizoProbe.
        /// </summary>
        public static IProbe GetRdProbe(string probeType, IProbeManager manager, ProbeTypeInfo probeTypeInfo)
        {
            if (probeType == "Convex")
            {
                return new LorvizoConvexProbe(manager, probeTypeInfo);
            }
            else if (probeType == "Sector")
            {
                // LorvizoSectorProbe derives from LorvizoConvexProbe, so this result also passes a
                // convex type check.
                return new LorvizoSectorProbe(manager, probeTypeInfo);
            }
            else if (probeType == "Linear")
            {
                return new LorvizoLinearProbe(manager, probeTypeInfo);
            }
            else
            {
                return new LorvizoProbe(manager, probeTypeInfo);
            }
        }
    }    
}
