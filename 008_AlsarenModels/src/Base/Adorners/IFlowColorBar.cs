/*
 * Read-only view of a flow color bar: Max and Min as strings, plus a Unit.
 */
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base.Adorners
{
    public interface IFlowColorBar
    {
        string Max { get; }
        string Min { get; }
        Unit Unit { get; }
    }
}
