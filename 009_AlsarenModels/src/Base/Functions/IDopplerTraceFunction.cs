/*
 * Named function exposing the Doppler trace geometry, an enable flag, and a bool GetTraceLine call
 * whose index defaults to zero.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Adorners.DopplerTraces;

namespace Alsaren.Models.Base.Functions
{
    public interface IDopplerTraceFunction : IFunction, INamedObject<string>
    {
        bool GetTraceLine(ASEOrientation orientation, IDopplerTraceGeometry dopplerTrace, int index = 0);

        IDopplerTraceGeometry GetDopplerTrace();

        bool IsDopplerTraceEnable { get; }
    }
}
