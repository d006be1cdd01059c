using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// Dialog rating a finished consultation; its window asks for written feedback with the third
    /// rating. No server message takes the evaluation: submitting marks the dialog's result only.
    /// </summary>
    public class ConsultationEvaluationViewModel : ModalPageViewModel, IConsultationEvaluationViewModel
    {
        public ConsultationEvaluationViewModel()
        {
            SubmitBtn = SubmitCommand;
        }

        public ButtonCommand SubmitBtn { get; }
    }
}
