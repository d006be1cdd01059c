using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Tab of the account's own teaching page (the view shows its teacher part by the account's role).
    /// </summary>
    public class MinePageViewModel : ViewModel
    {
    }
}
