/*
 * Decides from a mode collection change whether a given visual needs its size updated.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    public interface IVisualSizeChangeRequire
    {
        bool CheckNeedUpdateSize(IVisual visual, CollectionChangedArgs<IMode> e);
    }
}
