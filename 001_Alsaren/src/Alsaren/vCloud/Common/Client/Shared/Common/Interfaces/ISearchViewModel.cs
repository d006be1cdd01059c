/*
 * Gives access to the PrimarySearchBarViewModel of the implementing view model.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface ISearchViewModel
    {
        PrimarySearchBarViewModel SearchViewModel { get; }
    }
}
