using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// One member of a participant's course room: the camera frames of that user, and whether the user still
    /// has a picture (false once the user left: the view shows the avatar again).
    /// </summary>
    internal class ParticipantMemberPlayerViewModel : ViewModel
    {
        public ParticipantMemberPlayerViewModel(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; }

        public event EventHandler<VideoFrameData> CurrentParticipantMemberVideoFrameArrived;

        public event Action<bool> IsExistCamera;

        public void OnVideoFrameArrived(VideoFrameData frame)
        {
            CurrentParticipantMemberVideoFrameArrived?.Invoke(this, frame);
        }

        public void OnCameraLeft()
        {
            IsExistCamera?.Invoke(false);
        }
    }
}
