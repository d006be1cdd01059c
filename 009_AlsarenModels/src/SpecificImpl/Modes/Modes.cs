using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.Modes
{
    // Written from their callers (the touch panel's mode pages match the working modes of a visual by these
    // classes): the scan modes of a visual. Each is a ModeBase over its meta, of its mode type.

    /// <summary>
    /// The tissue (B, 2D) mode.
    /// </summary>
    public class TissueMode : ModeBase, ITissue, IDMMode
    {
        public TissueMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
            ModeRecord = new ModeRecord(this);
        }

        public ModeRecord ModeRecord { get; private set; }

        protected override ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.Tissue;
        }
    }

    /// <summary>
    /// The colour flow mode (CF, PDI, TVI).
    /// </summary>
    public class FlowMode : ModeBase, IFlow
    {
        public FlowMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }

        public bool SynchroWithCF { get; set; }

        protected override ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.Flow;
        }
    }

    /// <summary>
    /// The elasto imaging mode, shown over the tissue image as a flow mode is.
    /// </summary>
    public class EIMode : FlowMode, IEI
    {
        public EIMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    /// <summary>
    /// The spectral Doppler mode (PW, CW, TD).
    /// </summary>
    public class DopplerMode : ModeBase, ITimeMotion, IDopplerTimeMotion
    {
        public DopplerMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }

        protected override ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.Doppler;
        }
    }

    /// <summary>
    /// The M (time-motion) mode.
    /// </summary>
    public class MMode : ModeBase, ITimeMotion, ITissueTimeMotion
    {
        public MMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }

        protected override ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.TissueTM;
        }
    }
}

namespace Alsaren.Models.SpecificImpl.Modes
{
    // The kinds of tissue and flow modes the touch panel's speech commands tell apart.

    /// <summary>
    /// Plain 2D tissue imaging.
    /// </summary>
    public class TwoDMode : TissueMode
    {
        public TwoDMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    /// <summary>
    /// Harmonic tissue imaging.
    /// </summary>
    public class HarMode : TissueMode
    {
        public HarMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    /// <summary>
    /// Colour flow imaging (CFI).
    /// </summary>
    public class CFMode : FlowMode
    {
        public CFMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    /// <summary>
    /// Tissue velocity imaging (TVI).
    /// </summary>
    public class TVIMode : FlowMode
    {
        public TVIMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    /// <summary>
    /// Colour M: the colour flow of an M line over time.
    /// </summary>
    public class FMMode : FlowMode, IFlowM
    {
        public FMMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    /// <summary>
    /// Tissue velocity M: the tissue velocity of an M line over time.
    /// </summary>
    public class TVMMode : FlowMode, IFlowM
    {
        public TVMMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }
}
