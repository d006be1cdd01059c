using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel
{
    /// <summary>
    /// A meeting member's live in the consultation room (ChatLiveRoomView); while it is being
    /// added or called, or adding it failed, clicking it does not select it.
    /// </summary>
    public class AdminMemberViewModel : ViewModel
    {
        public bool IsCanAddMeetingMember { get; set; }

        public bool IsVisibleAddChatMembersFail { get; set; }

        public bool IsVisibleCalling { get; set; }
    }
}
