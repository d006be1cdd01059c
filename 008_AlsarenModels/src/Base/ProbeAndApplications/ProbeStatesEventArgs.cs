/*
 * Carries the old and new probe state flags for a slot's state change. RedefineIsCurrent lets the
 * code holding the args set or clear only the Current flag in NewStates, leaving every other flag
 * and OldStates as they are.
 */
using System;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    ///     EventArgs for <see cref="IProbeSlot.ProbeStatesChanged" />.
    /// </summary>
    public class ProbeStatesEventArgs : EventArgs
    {
        public ProbeStates NewStates { get; private set; }

        public ProbeStates OldStates { get; private set; }

        public ProbeStatesEventArgs(ProbeStates oldStates, ProbeStates newStates)
        {
            OldStates = oldStates;
            NewStates = newStates;
        }

        public void RedefineIsCurrent(bool isCurrent)
        {
            // If NewStates is Current plus another flag and isCurrent is false, only the other
            // flag remains.
            if (isCurrent)
            {
                NewStates |= ProbeStates.Current;
            }
            else
            {
                NewStates &= ~ProbeStates.Current;
            }
        }
    }
}
