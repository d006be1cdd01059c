/*
 * Base filter with an editable keyword, reset and an internal-execution event.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IFilter 
    {
        event EventHandler InternalExecuted;

        string Keyword { get; set; }

        void Reset();
    }
}
