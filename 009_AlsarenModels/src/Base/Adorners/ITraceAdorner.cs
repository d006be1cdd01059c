using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Adorners
{
    /// <summary>
    /// A trace adorner exposes its points read-only, so callers cannot edit the trace through this
    /// interface.
    /// </summary>
    public interface ITraceAdorner : ISychroAdorner
    {
        /// <summary>
        /// Gets all point of trace.
        /// </summary>
        IReadableList<DPoint> TracePoints { get; }
    }
}
