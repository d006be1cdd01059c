/*
 * Lets a function contribute extra visual areas, returned as a read-only list.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base
{
    public interface IFunctionAdditionalArea
    {
        IReadableList<IVisualArea> GetAdditionalAreas();
    }
}
