using System;
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args
{
    /// <summary>
    /// The description and summary terms picked when a selection is finished.
    /// </summary>
    public class TermSelectedArgs : EventArgs
    {
        public TermSelectedArgs(IList<string> descriptions, IList<string> summarys)
        {
            Descriptions = descriptions;
            Summarys = summarys;
        }

        public IList<string> Descriptions { get; }

        public IList<string> Summarys { get; }
    }
}
