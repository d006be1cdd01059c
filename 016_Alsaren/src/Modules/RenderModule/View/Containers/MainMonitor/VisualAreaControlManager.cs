/*
 * Process-wide registry that maps each visual area to the control displaying it, held in one
 * static dictionary shared by all callers. Lookup returns null when an area has no control.
 */
using System.Collections.Generic;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.RenderModule.View.Containers.MainMonitor
{
    public class VisualAreaControlManager
    {
        private static readonly Dictionary<IVisualArea, VisualAreaControlBase> VisualAreaControls =
            new Dictionary<IVisualArea, VisualAreaControlBase>();

        public static void RegisterVisualArea(IVisualArea visualArea, VisualAreaControlBase visualAreaControl)
        {
            // Registering an area again replaces its earlier control without complaint.
            VisualAreaControls[visualArea] = visualAreaControl;
        }

        public static void UnRegisterVisualArea(IVisualArea visualArea, VisualAreaControlBase visualAreaControl)
        {
            // The entry is removed only while it still points at the given control, so an older
            // control that leaves cannot remove a newer control's registration.
            if (VisualAreaControls.ContainsKey(visualArea) && VisualAreaControls[visualArea] == visualAreaControl)
            {
                VisualAreaControls.Remove(visualArea);
            }
        }

        public static VisualAreaControlBase GetVisualAreaControl(IVisualArea visualArea)
        {
            if (VisualAreaControls.ContainsKey(visualArea))
            {
                return VisualAreaControls[visualArea];
            }
            return null;
        }
    }
}
