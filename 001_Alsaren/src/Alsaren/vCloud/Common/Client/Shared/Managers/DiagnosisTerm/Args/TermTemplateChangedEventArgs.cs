using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args
{
    /// <summary>
    /// A template added to or removed from the list; the other side is null.
    /// </summary>
    public class TermTemplateChangedEventArgs : EventArgs
    {
        public TermTemplateChangedEventArgs(TermTemplate added, TermTemplate removed)
        {
            Added = added;
            Removed = removed;
        }

        public TermTemplate Added { get; }

        public TermTemplate Removed { get; }
    }
}
