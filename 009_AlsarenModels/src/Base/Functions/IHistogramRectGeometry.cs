/*
 * Adorner geometry giving a rectangle, an integer gray value and a gray position point.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public interface IHistogramRectGeometry : IAdornerGeometry
    {
        DRect Rect { get; }

        int Gray { get; }

        DPoint GrayPosition { get; }
    }
}
