/*
 * Terminal filter that combines a keyword, reset and paging from its base filters with
 * organization and terminal selections and a time window. It raises a typed collection change
 * event when the organization options or the terminal options change.
 */
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IAssignedTerminalsFilter : ILimitCountFilter, IFilter
    {
        /// <summary>
        /// Organization changed event.
        /// </summary>
        event EventHandler<CollectionChangedArgs<OrgainzationOption>> OrganizationOptionsChanged;

        /// <summary>
        /// Terminal changed event.
        /// </summary>
        event EventHandler<CollectionChangedArgs<TerminalOption>> TerminalOptionsChanged;

        IEnumerable<string> OrganizationIds{ get;  }

        IEnumerable<string> OrganizationDescriptions { get;  }

        IEnumerable<string> TerminalIds{ get;  }

        IEnumerable<string> TerminalDescriptions{ get;  }

        /// <summary>
        /// StartTime and EndTime are set independently; this contract does not tie their order.
        /// </summary>
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
    }
}
