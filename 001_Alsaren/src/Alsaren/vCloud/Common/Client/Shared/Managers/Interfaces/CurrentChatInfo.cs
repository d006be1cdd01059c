using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The live chat under way: its room and kind.
    /// </summary>
    public class CurrentChatInfo
    {
        public string RoomId { get; set; }

        public LiveTalkingMode ChatMode { get; set; }
    }
}
