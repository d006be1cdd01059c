/*
 * Event data carrying the visual area being replaced and the one replacing it; both are set once
 * in the constructor and are read-only to subscribers.
 */
using System;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Modules.RenderModule.View.Containers.CustomEventArgs
{
    public class VisualAreaChangedEventArgs : EventArgs
    {
        public VisualAreaChangedEventArgs(IVisualArea oldVisualArea, IVisualArea newVisualArea)
        {
            NewVisualArea = newVisualArea;
            OldVisualArea = oldVisualArea;
        }

        public IVisualArea OldVisualArea { get; private set; }
        public IVisualArea NewVisualArea { get; private set; }
    }
}
