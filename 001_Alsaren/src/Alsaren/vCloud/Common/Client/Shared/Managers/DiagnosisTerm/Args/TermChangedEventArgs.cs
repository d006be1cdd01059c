using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args
{
    /// <summary>
    /// A term added to or removed from the selected template; the other side is null.
    /// </summary>
    public class TermChangedEventArgs : EventArgs
    {
        public TermChangedEventArgs(Term addedTerm, Term removedTerm)
        {
            AddedTerm = addedTerm;
            RemovedTerm = removedTerm;
        }

        public Term AddedTerm { get; }

        public Term RemovedTerm { get; }
    }
}
