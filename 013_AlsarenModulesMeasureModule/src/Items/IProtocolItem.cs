// Written for the build: declared nowhere in the sources; only the members its callers use.
using Alsaren.Infrastructure.Collections;
namespace Alsaren.Modules.MeasureModule.Items
{
    public interface IProtocolItem : IMeasureItem
    {
        INamedList<IMeasureItem> ChildItems { get; }

        IMeasureItem CurrentChildItem { get; }
    }
}
