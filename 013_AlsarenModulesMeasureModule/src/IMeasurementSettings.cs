// Written for the build: declared nowhere in the sources; only the members its callers use.
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Modules.MeasureModule
{
    public interface IMeasurementSettings
    {
        INamedList<ParameterBase> Parameters { get; }
    }
}
