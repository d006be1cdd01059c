using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other
{
    /// <summary>
    /// 对方发来的视频: the video is kept on the chat storage server under its token.
    /// </summary>
    internal class OtherVideoMessageViewModel : UserMessageBaseViewModel
    {
        public OtherVideoMessageViewModel(LocalMessage message, string userId, string userName, byte[] userAvatar,
                                          string videoToken) : base(message.TableId, message.Id, message.UpdateTime,
                                                                    userId, userName, userAvatar)
        {
            VideoToken = videoToken;
        }

        public string VideoToken { get; }
    }
}
