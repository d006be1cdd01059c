using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel
{
    /// <summary>
    /// The live of the member who started the consultation meeting (ChatLiveRoomView).
    /// </summary>
    public class InitiatorMemberViewModel : ViewModel
    {
    }
}
