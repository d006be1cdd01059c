/*
 * Reports whether the tissue T-view is on through one read-only flag.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    public interface ITViewFunction
    {
        bool TissueTViewOn { get; }
    }
}
