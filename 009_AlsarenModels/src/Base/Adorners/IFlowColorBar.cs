using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base.Adorners
{
    /// <summary>
    /// Color bar for flow mode, describe how to map velocity to color.
    /// </summary>
    public interface IFlowColorBar
    {
        /// <summary>
        /// Gets max of velocity or variance or power.
        /// </summary>
        string Max { get; }

        /// <summary>
        /// Gets min of velocity or variance or power.
        /// </summary>
        string Min { get; }

        /// <summary>
        /// Gets unit for max and min.
        /// </summary>
        Unit Unit { get; }
    }
}
