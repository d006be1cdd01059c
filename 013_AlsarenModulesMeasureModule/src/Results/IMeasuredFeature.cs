// Written for the build: declared nowhere in the sources; only the members its callers use.
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Results
{
    public interface IMeasuredFeature : INamedObject<string>
    {
        IReadableDictionary<IMeasuredFeature> ChildFeatures { get; }

        IReadableDictionary<ValueBase> Values { get; }
    }
}
