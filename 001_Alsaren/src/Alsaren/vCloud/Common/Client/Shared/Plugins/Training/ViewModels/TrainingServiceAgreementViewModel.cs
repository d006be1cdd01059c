using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// Page showing the training service agreement, the web page at Url.
    /// </summary>
    internal class TrainingServiceAgreementViewModel : BasePageViewModel, ITrainingServiceAgreementViewModel
    {
        public TrainingServiceAgreementViewModel(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
