/*
 * Exposes one read-only list of doubles through a property named _data.
 */
using Alsaren.Infrastructure.Collections;

namespace Alsaren.MathLib
{
    public interface IFFTR
    {
        IReadableList<double> _data { get; }
    }
}
