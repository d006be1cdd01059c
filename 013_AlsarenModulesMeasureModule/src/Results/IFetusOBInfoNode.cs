// Written for the build: declared nowhere in the sources; only the members its callers use, as
// FetusNode.FetusObInfoNode implements them.
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Primitives.EFW;

namespace Alsaren.Modules.MeasureModule.Results
{
    public interface IFetusOBInfoNode : INamedObject<int>
    {
        IEFWMethod EFWMethod { get; set; }

        INamedList<FeatureNode> FeatureNodes { get; }

        string ApplicationName { get; }

        string CategoryName { get; }

        bool IsWorking { get; }

        event EventHandler Updated;

        event EventHandler IsWorkingChanged;

        event EventHandler<CollectionChangedArgs<FeatureNode>> FeatureNodesChanged;

        FloatValue EFW { get; }

        float GAInDays { get; }

        bool HasValideAvgValues { get; }

        bool IsEmpty { get; }

        bool TryGetAvgUsValue(string featureName, out FloatValue value);
    }
}
