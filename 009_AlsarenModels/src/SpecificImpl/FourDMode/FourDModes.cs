// Written for the build: declared nowhere in the sources. The 3D/4D modes a visual offers, as the touch panel's
// 4D modes container tells them apart (one panel each: V3D, Free3D, RT3D, MCut, SRV), built on the tissue 3D and
// 4D modes (Alsaren.Models.FourDMode). Free3D is the free-hand 3D of a probe without a volume motor: it builds
// its volume from a sweep of the hand (Pre3D until the build is ended).
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.FourDMode;

namespace Alsaren.Models.SpecificImpl.FourDMode
{
    public class Tissue3DMode : Tissue3DModeImpl
    {
        public Tissue3DMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    public class Free3DMode : Tissue3DMode
    {
        public Free3DMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }

        /// <summary>
        /// Whether the probe can sweep a free-hand volume (its probe definition's "free3d:1").
        /// </summary>
        public static bool Support(IProbe probe)
        {
            return probe != null && probe.TypeInfo != null && probe.TypeInfo.SupportFree3D;
        }
    }

    public class Tissue4DMode : Tissue4DModeImpl
    {
        public Tissue4DMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    /// <summary>
    /// Live 4D shown as multi-slice cuts (the MCut panel).
    /// </summary>
    public class Tissue4DMCutMode : Tissue4DModeImpl
    {
        public Tissue4DMCutMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    /// <summary>
    /// Live 4D with super volume resolution (the SRV panel).
    /// </summary>
    public class Tissue4DSRVMode : Tissue4DModeImpl
    {
        public Tissue4DSRVMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }
}
