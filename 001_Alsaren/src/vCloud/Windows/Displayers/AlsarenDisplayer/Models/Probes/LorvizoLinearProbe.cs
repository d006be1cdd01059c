/*
 * Maps an imaging mode to the physical-coordinate object a linear Lorvizo probe supplies for it.
 * The checks run in the same order as for the convex probe, but 2D tissue, with TView on or off,
 * uses the linear mappings. 3D, Doppler and tissue time-motion modes use the same mapping types as
 * the convex probe.
 */
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.PhysicalCoordinates;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.ViewPorts;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Probes
{
    public class LorvizoLinearProbe : Probe
    {
        public LorvizoLinearProbe(IProbeManager manager, ProbeTypeInfo probeTypeInfo)
            : base(probeTypeInfo)
        {
        }

        /// <summary>
        /// Same order as the convex probe but with the linear tissue mappings. Non-3D tissue modes
        /// must be LorvizoTissueMode for the cast.
        /// </summary>
        public override IPhysicalCoordinate GeneratePhysicalCoordinate(IMode mode)
        {
            if (mode is ITissue)
            {
                if (mode is IThreeDBase)
                {
                    return new LorvizoTissue3DPhysicalCoordinate();
                }
                else if (((LorvizoTissueMode)mode).TViewOn)
                {
                    return new LorvizoLinearTVTissuePhysicalCoordinate();
                }
                // Reached for a 2D tissue mode with TView off.
                return new LorvizoLinearTissuePhysicalCoordinate();
            }
            else if (mode is IDopplerTimeMotion)
            {
                return new LorvizoDopplerPhysicalCoordinate();
            }
            else if (mode is ITissueTimeMotion)
            {
                return new LorvizoTissueTimeMotionPhysicalCoordinate();
            }
            // A mode of none of the checked kinds, or a null mode, gets the shared empty instance.
            return EmptyPhysicalCoordinate.PhysicalCoordinate;
        }
    }
}
