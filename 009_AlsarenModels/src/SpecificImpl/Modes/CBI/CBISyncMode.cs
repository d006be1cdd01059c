using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.Modes.CBI
{
    /// <summary>
    /// Written from its callers (the touch panel's CBI sync page is matched to it): the tissue image shown in
    /// step with the contrast image.
    /// </summary>
    public class CBISyncMode : TissueMode
    {
        public CBISyncMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }
    }
}
