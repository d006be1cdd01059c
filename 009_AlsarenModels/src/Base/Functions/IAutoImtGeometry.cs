/*
 * Adorner geometry holding IMT lines as a readable list of point lists, with an Update that takes
 * such a list and a Reset.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public interface IAutoImtGeometry : IAdornerGeometry
    {
        IReadableList<IReadableList<DPoint>> ImtLines { get; }
        void Update(IReadableList<IReadableList<DPoint>> imtLines);
        void Reset();
    }
}
