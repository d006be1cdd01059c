/*
 * Carries one local exam image's bytes to the page that displays it; the array reference is stored
 * as passed, without copying.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class LocalExamImagePageViewModel : BasePageViewModel, ILocalExamImagePageViewModel
    {
        public byte[] ImageBytes { get; }

        public LocalExamImagePageViewModel(byte[] imageBytes)
        {
            ImageBytes = imageBytes;
        }
    }
}
