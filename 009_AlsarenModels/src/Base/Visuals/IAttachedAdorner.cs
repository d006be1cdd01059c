/*
 * Adorner whose host visual area is updated by passing the new area to UpdateHost.
 */
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.Visuals
{
    public interface IAttachedAdorner : IAdorner
    {
        void UpdateHost(IVisualArea area);
    }
}
