// Written for the build: declared nowhere in the sources; only the members its callers use, as
// AutoMeasureProvider.AutoTraceItem implements them.
using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule
{
    public interface IAutoTraceItem : INamedObject<string>
    {
        event EventHandler IsEnabledChanged;

        string Description { get; }

        bool IsEnabled { get; set; }
    }
}
