/*
 * Registry that maps visual areas to their controls. Register and unregister take the area and
 * control as a pair, and GetVisualAreaControl looks a control up by its area.
 */
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.RenderModule
{
    public interface IVisualAreaControlManager
    {
        void RegisterVisualArea(IVisualArea visualArea, IVisualAreaControl visualAreaControl);

        void UnRegisterVisualArea(IVisualArea visualArea, IVisualAreaControl visualAreaControl);

        IVisualAreaControl GetVisualAreaControl(IVisualArea visualArea);
    }
}
