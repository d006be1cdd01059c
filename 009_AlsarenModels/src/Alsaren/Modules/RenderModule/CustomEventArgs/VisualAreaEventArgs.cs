/*
 * Event data carrying one PointInfo and a Handled flag; the parameterless constructor leaves
 * PointInfo null.
 */
using System;


namespace Alsaren.Modules.RenderModule.CustomEventArgs
{
    public class VisualAreaEventArgs : EventArgs
    {
        public VisualAreaEventArgs(PointInfo pointInfo)
        {
            PointInfo = pointInfo;
            Handled = false;
        }

        public VisualAreaEventArgs()
        {
        }
        
        public PointInfo PointInfo { get; }

        public bool Handled { get; set; }
    }
}
