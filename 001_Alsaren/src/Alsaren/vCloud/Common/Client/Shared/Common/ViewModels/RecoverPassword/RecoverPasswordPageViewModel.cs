using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RecoverPassword
{
    /// <summary>
    /// The recover-password window's page: closing it (ClosedRequest) closes the window. The reset
    /// itself has no server message before log-on (see IRegisterAccountManager.RecoverPassword).
    /// </summary>
    public class RecoverPasswordPageViewModel : BasePageViewModel, IRecoverPasswordPageViewModel
    {
    }
}
