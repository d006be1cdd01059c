using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels
{
    /// <summary>
    /// The contest answering window; closing it hides the window for reuse.
    /// </summary>
    public class AnswerContestPageViewModel : BasePageViewModel, IAnswerContestPageViewModel
    {
    }
}
