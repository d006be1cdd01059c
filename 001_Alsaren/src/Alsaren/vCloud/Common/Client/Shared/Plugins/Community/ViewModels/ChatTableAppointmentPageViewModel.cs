using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// The chat table of a consultation appointment (ChatTableWindow, ChatTableAppointmentView):
    /// its room is the chat table, the patient is the one of the room's consultation.
    /// </summary>
    internal class ChatTableAppointmentPageViewModel : ChatTablePageViewModel, IChatTableAppointmentViewModel
    {
        public ChatTableAppointmentPageViewModel(LocalChatTable chatTable) : base(chatTable)
        {
            MeetingRoomViewModel = new MeetingRoomViewModel(this);
        }

        public MeetingRoomViewModel MeetingRoomViewModel { get; }

        public string RoomId => LocalChatTable.Id;

        /// <summary>
        /// Closes the page; a talk still running in the room is hung up unless it is to go on.
        /// </summary>
        public Task<bool> CloseAsync(bool keepTalking, bool closePage)
        {
            if (!keepTalking && MeetingRoomViewModel.IsVisible)
            {
                MeetingRoomViewModel.CloseCommand.Execute(false);
            }
            if (closePage && !IsClosed)
            {
                OnExecuteClose(null);
            }
            return Task.FromResult(true);
        }

        public async Task<string> GetPatientName()
        {
            var remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            var consultationId = await remoteDiagnosisManager.GetConsulationInfoByRoomIdRequest(RoomId);
            return string.IsNullOrEmpty(consultationId) ? null : remoteDiagnosisManager.GetConsultationRecord(consultationId)?.PatientName;
        }
    }
}
