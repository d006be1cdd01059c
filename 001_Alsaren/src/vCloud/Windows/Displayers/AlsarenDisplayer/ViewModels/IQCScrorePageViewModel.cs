// Written: the quality review page's interface (declared by no version); the page is its only implementer.
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    public interface IQCScrorePageViewModel : IViewModel
    {
    }
}
