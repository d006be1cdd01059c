using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args
{
    /// <summary>
    /// The summary text of the term item now chosen.
    /// </summary>
    public class TermItemChangedEventArgs : EventArgs
    {
        public TermItemChangedEventArgs(string summary)
        {
            Summary = summary;
        }

        public string Summary { get; }
    }
}
