/*
 * Event arguments that carry a single PushData value to handlers, set once when constructed.
 */
using System;
using Alsaren.IUS.Common.Network.Leaf;

namespace Alsaren.IUS.Common.Leaf
{
    public class PushDataEventArgs : EventArgs
    {
        public PushData PushData { get; }

        public PushDataEventArgs(PushData pushData)
        {
            PushData = pushData;
        }
    }
}
