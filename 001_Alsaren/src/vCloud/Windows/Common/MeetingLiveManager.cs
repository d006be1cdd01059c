using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// Keeps the consultation of the meeting under way: when a call is accepted, the consultation
    /// record kept under its room's id; none once the call ends.
    /// </summary>
    internal class MeetingLiveManager : ClientManager, IMeetingLiveManager
    {
        public ConsultationRecord ConsultationInfo { get; private set; }

        public MeetingLiveManager(IChatLiveManager chatLiveManager, IRemoteDiagnosisManager remoteDiagnosisManager)
        {
            chatLiveManager.Recipient.ChatAccepted += (sender, chat) => ConsultationInfo = remoteDiagnosisManager.GetConsultationRecord(chat.RoomId);
            chatLiveManager.Disconnected += () => ConsultationInfo = null;
        }
    }
}
