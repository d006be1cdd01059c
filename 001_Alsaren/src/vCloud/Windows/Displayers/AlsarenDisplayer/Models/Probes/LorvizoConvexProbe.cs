/*
 * Maps an imaging mode to the physical-coordinate object a convex Lorvizo probe supplies for it.
 * Tissue modes split three ways (3D, TView on, plain convex), Doppler and tissue time-motion modes
 * each get their own mapping, and every other mode gets the shared empty coordinate. Each call
 * builds a new object except in that last case.
 */
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.PhysicalCoordinates;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.ViewPorts;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Probes
{
    public class LorvizoConvexProbe : Probe
    {
        public LorvizoConvexProbe(IProbeManager manager, ProbeTypeInfo probeTypeInfo)
            : base(probeTypeInfo)
        {
        }

        /// <summary>
        /// Picks the coordinate mapping by mode. 3D is checked before TView. The cast requires
        /// non-3D tissue modes to be LorvizoTissueMode.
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
                    return new LorvizoConvexTVTissuePhysicalCoordinate();
                }
                else
                {
                    return new LorvizoConvexTissuePhysicalCoordinate();
                }
            }
            else if (mode is IDopplerTimeMotion)
            {
                return new LorvizoDopplerPhysicalCoordinate();
            }
            else if (mode is ITissueTimeMotion)
            {
                return new LorvizoTissueTimeMotionPhysicalCoordinate();
            }
            // A null mode also ends up here, because every is-test fails on null, so the cast
            // above is never reached for it.
            return EmptyPhysicalCoordinate.PhysicalCoordinate;
        }
    }
}
