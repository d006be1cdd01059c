// Written for the build: declared nowhere in the sources; only the members its callers use.
using System;
using Alsaren.Infrastructure.Collections;
namespace Alsaren.Modules.MeasureModule.Items
{
    public interface IMultiMethodItem : IMeasureItem
    {
        INamedList<IMeasureItem> AvailableMethods { get; }

        IMeasureItem WorkingMethod { get; set; }

        event EventHandler WorkingMethodChanged;
    }
}
