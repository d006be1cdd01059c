/*
 * An adapter that points at a settable NamedViewModelBase target and an int Index.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Infrastructure.ViewModelAdapters
{
    public interface IViewModelAdapter
    {
        NamedViewModelBase TargetViewModel { get; set; }
        int Index { get; set; }
    }
}
