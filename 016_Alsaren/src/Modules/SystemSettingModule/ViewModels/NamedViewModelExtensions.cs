using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels
{
    /// <summary>
    /// Written for the pages that read a parameter of a group as its own view model type
    /// (<c>Parameters[key].As&lt;ChoicesViewModel&gt;()</c>); null when it is of another type.
    /// </summary>
    public static class NamedViewModelExtensions
    {
        public static T As<T>(this NamedViewModelBase viewModel) where T : NamedViewModelBase
        {
            return viewModel as T;
        }
    }
}
