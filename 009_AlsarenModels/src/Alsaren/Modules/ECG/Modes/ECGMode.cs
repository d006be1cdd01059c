using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.ECG.Modes
{
    /// <summary>
    /// Written from its callers (the touch panel's trace page is matched to it): the ECG trace shown with the
    /// image while the ECG function is open.
    /// </summary>
    public class ECGMode : ModeBase
    {
        public ECGMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }
}
