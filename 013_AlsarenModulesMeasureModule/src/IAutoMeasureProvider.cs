// Written for the build: declared nowhere in the sources; only the members its callers use, as
// AutoMeasureProvider implements them.
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule
{
    public interface IAutoMeasureProvider
    {
        event EventHandler<DictionaryChangedArgs<string, FloatValue>> ResultsChanged;

        event EventHandler IsEnabledChanged;

        IReadableList<IAutoTraceItem> Items { get; }

        IReadableDictionary<FloatValue> Results { get; }

        bool IsEnabled { get; }
    }
}
