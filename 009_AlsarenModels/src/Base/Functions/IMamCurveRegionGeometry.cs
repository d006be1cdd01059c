/*
 * Adorner geometry that exposes a curve region as a readable point list.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public interface IMamCurveRegionGeometry : IAdornerGeometry
    {
        IReadableList<DPoint> Points { get; }
    }
}
