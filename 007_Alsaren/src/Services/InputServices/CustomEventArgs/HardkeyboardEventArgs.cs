using System;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Services.InputServices.CustomEventArgs
{
    /// <summary>
    /// Written from its callers: a key of the hard keyboard pressed (KeyDown, with its step in Value)
    /// or released.
    /// </summary>
    public class HardkeyboardEventArgs : EventArgs
    {
        public HardkeyboardEventArgs(ManagedParamIds key, int value, bool keyDown)
        {
            Key = key;
            Value = value;
            KeyDown = keyDown;
        }

        public ManagedParamIds Key { get; private set; }

        public int Value { get; private set; }

        public bool KeyDown { get; private set; }
    }
}
