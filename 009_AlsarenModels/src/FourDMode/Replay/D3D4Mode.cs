using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.FourDMode.Replay.Modes
{
    /// <summary>
    /// Written from its callers (016 FourD D3D4ViewModelProvider through ID3D4, FourDModesContainer): the mode of
    /// a replayed 3D/4D volume; the replay page shows the visual's replay commands and takes its caption from
    /// the mode's name.
    /// </summary>
    public class D3D4Mode : ModeBase, ID3D4
    {
        public D3D4Mode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }
}
