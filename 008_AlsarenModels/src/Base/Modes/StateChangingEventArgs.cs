/*
 * Event data holding the From and To BaseState of a change, both set once in the constructor.
 */
using System;

namespace Alsaren.Models.Base.Modes
{
    public class StateChangingEventArgs : EventArgs
    {
        public StateChangingEventArgs(BaseState from, BaseState to)
        {
            To = to;
            From = from;
        }

        public BaseState From { get; private set; }

        public BaseState To { get; private set; }
    }
}
