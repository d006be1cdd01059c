using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// The live talk of an appointment's chat table (ChatLiveRoomView): the chat room with the
    /// recording state, the terminal's ultrasound shown on another screen and the appointment page.
    /// </summary>
    internal class MeetingRoomViewModel : ChatRoomViewModel
    {
        public MeetingRoomViewModel(ChatTableAppointmentPageViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
        }

        public ChatTableAppointmentPageViewModel ParentViewModel { get; }

        public bool IsRecording { get; set; }

        public ChatTableUltrasoundVideoViewModel ChatTableUltrasound { get; set; }

        public new MeetingTerminalViewModel ChatTeminalLiveViewModel
        {
            get => base.ChatTeminalLiveViewModel as MeetingTerminalViewModel;
            set => base.ChatTeminalLiveViewModel = value;
        }
    }
}
