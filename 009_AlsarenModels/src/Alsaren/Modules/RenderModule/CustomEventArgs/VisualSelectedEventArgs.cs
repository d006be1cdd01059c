/*
 * Event data naming a selected visual; a handler that sets Handled stops RenderServiceImpl from
 * switching the active image area.
 */
using System;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.RenderModule.CustomEventArgs
{
    public class VisualSelectedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public IVisual Visual { get; private set; }

        public VisualSelectedEventArgs(IVisual visual)
        {
            Visual = visual;
        }
    }
}
