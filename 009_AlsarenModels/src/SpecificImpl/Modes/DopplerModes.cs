using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.Modes
{
    // Written from their callers (the simple UI's Doppler page tells these apart): the kinds of
    // spectral Doppler mode.

    /// <summary>
    /// Pulsed-wave Doppler.
    /// </summary>
    public class PWMode : DopplerMode
    {
        public PWMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }

    /// <summary>
    /// Tissue Doppler (no baseline, no steer).
    /// </summary>
    public class TDMode : DopplerMode
    {
        public TDMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }
}
