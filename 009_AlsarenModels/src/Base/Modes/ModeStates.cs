/*
 * Provides shared, named mode states as static BaseState instances, and event arguments that carry
 * the state a mode is leaving and the one it is entering.
 */
using System;

namespace Alsaren.Models.Base.Modes
{
    public class ModeStates
    {
        /// <summary>
        /// Each state pairs a name with a number; Destroyed takes 1000, apart from the run 0 to 4.
        /// </summary>
        public static BaseState Initial = new BaseState("Initial", 0);
        public static BaseState ParameterSet = new BaseState("ParameterSet", 1);
        public static BaseState Loaded = new BaseState("Loaded", 2);
        public static BaseState Enabled = new BaseState("Enabled", 3);
        public static BaseState Visible = new BaseState("Visible", 4);
        public static BaseState Destroyed = new BaseState("Destroyed", 1000);
    }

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
