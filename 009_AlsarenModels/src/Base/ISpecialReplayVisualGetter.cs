/*
 * Returns a special replay visual and exposes a registration method plus a SubGetter of the same
 * type, so getters can be linked.
 */
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 用来获取ISpecialReplayVisual对象
    /// </summary>
    public interface ISpecialReplayVisualGetter
    {
        ISpecialReplayVisual GetReplayVisual();
        ISpecialReplayVisualGetter SubGetter { get; }

        void RegisterGetter(ISpecialReplayVisualGetter getter);
    }
}
