using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels
{
    /// <summary>
    /// Written from its caller (ResetPasswordDialog): the dialog's page, which closes through its
    /// ClosedRequest.
    /// </summary>
    public class ResetPasswordDialogViewModel : ModalPageViewModel
    {
    }
}
