using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces
{
    /// <summary>
    /// Dialog adding a follow-up record to a consultation; its window checks the phone number and
    /// the two texts before submitting. No server message stores follow-up records: submitting
    /// marks the dialog's result only.
    /// </summary>
    public class AddFollowUpRecordViewModel : ModalPageViewModel, IAddFollowUpRecordViewModel
    {
        public AddFollowUpRecordViewModel()
        {
            SubmitBtn = SubmitCommand;
        }

        public ButtonCommand SubmitBtn { get; }
    }
}
