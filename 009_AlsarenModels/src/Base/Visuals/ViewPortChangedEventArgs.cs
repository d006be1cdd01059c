/*
 * Event data telling handlers whether the change concerned the primary view.
 */
using System;

namespace Alsaren.Models.Base.Visuals
{
    public class ViewPortChangedEventArgs : EventArgs
    {
        public bool IsPrimaryViewChanged { get; private set; }

        public ViewPortChangedEventArgs(bool primaryView)
        {
            IsPrimaryViewChanged = primaryView;
        }
    }
}
