using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels
{
    /// <summary>
    /// The dialog's page: its title is the translation of the key it is opened with.
    /// </summary>
    internal class AddDeviceDialogViewModel : ModalPageViewModel, IAddDeviceDialogViewModel
    {
        private readonly string _dialogTitle;

        public AddDeviceDialogViewModel(string dialogTitle)
        {
            _dialogTitle = dialogTitle;
        }

        public string DialogTitleTranslate => _dialogTitle.Translate();
    }
}
