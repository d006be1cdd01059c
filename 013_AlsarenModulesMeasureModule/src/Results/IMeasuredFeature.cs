// Written for the build: declared nowhere in the sources; only the members its callers use.
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Results
{
    /// <summary>
    /// A measured result whose calculators write named outputs into Values, which are read back by
    /// key, as TwoArea reads "Area".
    /// </summary>
    public interface IMeasuredFeature : INamedObject<string>, ISerializableData
    {
        event EventHandler<DictionaryChangedArgs<string, IMeasuredFeature>> ChildFeaturesChanged;

        /// <summary>
        /// FeatureCell listens here and passes each added or changed value marked WorksheetAffinity
        /// to its row, skipping removals.
        /// </summary>
        event EventHandler<DictionaryChangedArgs<string, ValueBase>> ValuesChanged;

        event EventHandler IndexInResultsChanged;

        event EventHandler ShowChildFeaturesChanged;

        IReadableDictionary<IMeasuredFeature> ChildFeatures { get; }

        IReadableDictionary<ValueBase> Values { get; }

        IMeasureItem Creator { get; }

        Guid Guid { get; }

        IMeasuredFeature Parent { get; }

        /// <summary>
        /// TwoLocation reads each location's velocity from this single value.
        /// </summary>
        ValueBase Value { get; }

        int IndexInResults { get; set; }

        bool ShowChildFeatures { get; set; }

        void DetachGeometry();
    }
}
