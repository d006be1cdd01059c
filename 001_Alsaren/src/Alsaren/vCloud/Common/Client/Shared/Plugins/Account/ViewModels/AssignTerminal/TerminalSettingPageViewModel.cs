using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    /// <summary>
    /// The terminal setting window: its view picks an image and hands it to the account manager as
    /// the terminal's cover preview.
    /// </summary>
    public class TerminalSettingPageViewModel : BasePageViewModel, ITerminalSettingPageViewModel
    {
    }
}
