// Written for the build: declared nowhere in the sources; MeasureItem raises it with the old and the new state.
using System;
using Alsaren.Models.Base;

namespace Alsaren.Modules.MeasureModule.Items
{
    public class StateArgs : EventArgs
    {
        public StateArgs(BaseState oldState, BaseState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public BaseState OldState { get; private set; }

        public BaseState NewState { get; private set; }
    }
}
