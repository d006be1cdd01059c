/*
 * A sub panel is an active-aware, string-named object that exposes its regions as a named list.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Controls.Layouts
{
    public interface ISubPanel : IActiveAware, INamedObject<string>
    {
        INamedList<IRegion> Regions { get; }
    }
}
