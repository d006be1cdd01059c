using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// A participant's course live page (small class training): the course live page with the room of the
    /// platform's real-time talk engine; the shared screen fills the big picture, each member's camera its own
    /// player.
    /// </summary>
    internal class ParticipantCourseLivePageViewModel : CourseLivePageViewModel, IParticipantCourseLivePageViewModel
    {
        private readonly IPlatformManager _platformManager;
        private readonly ISmallClassTrainingManager _smallClassTrainingManager;
        private readonly IRtcRoom _rtcRoom;

        public ParticipantCourseLivePageViewModel(LocalCourse course, bool isOusideViewer) : base(course)
        {
            IsOusideViewer = isOusideViewer;
            Members = new ObservableCollection<ParticipantMemberPlayerViewModel>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _smallClassTrainingManager = AppManager.Instance.GetManager<ISmallClassTrainingManager>();
            _rtcRoom = _platformManager.LivePlayManager.CreateRtcRoom();
            _rtcRoom.RemoteVideoScreenFrameArrived += OnRemoteVideoScreenFrameArrived;
            _rtcRoom.RemoteVideoFrameArrived += OnRemoteVideoFrameArrived;
            _rtcRoom.RemoteUserLeaveRoomArrived += OnRemoteUserLeaveRoom;
            _smallClassTrainingManager.ShareScreenHandler += OnShareScreen;
        }

        /// <summary>
        /// The participant watches from outside the room: the window's header and bottom bar stay shown.
        /// </summary>
        public bool IsOusideViewer { get; }

        public ObservableCollection<ParticipantMemberPlayerViewModel> Members { get; }

        /// <summary>
        /// A frame of the shared screen.
        /// </summary>
        public event EventHandler<VideoFrameData> BigPreviewImageReceived;

        /// <summary>
        /// Raised with false when the screen sharing ends (the big picture is cleared).
        /// </summary>
        public event Action<bool> IsEndShare;

        private void OnRemoteVideoScreenFrameArrived(object sender, RemoteVideoFrameData e)
        {
            BigPreviewImageReceived?.Invoke(this, e);
        }

        private void OnRemoteVideoFrameArrived(object sender, RemoteVideoFrameData e)
        {
            var member = Members.FirstOrDefault(m => m.UserId == e.UserId);
            if (member == null)
            {
                // A user's first frame adds the user's player; the list is changed on the UI thread.
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    member = Members.FirstOrDefault(m => m.UserId == e.UserId);
                    if (member == null)
                    {
                        member = new ParticipantMemberPlayerViewModel(e.UserId);
                        Members.Add(member);
                    }
                });
            }
            member.OnVideoFrameArrived(e);
        }

        private void OnRemoteUserLeaveRoom(string userId, int reason)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                var member = Members.FirstOrDefault(m => m.UserId == userId);
                if (member != null)
                {
                    member.OnCameraLeft();
                    Members.Remove(member);
                }
            });
        }

        private void OnShareScreen(object sender, bool success)
        {
            if (!success)
            {
                IsEndShare?.Invoke(false);
            }
        }

        public override void Dispose()
        {
            _rtcRoom.RemoteVideoScreenFrameArrived -= OnRemoteVideoScreenFrameArrived;
            _rtcRoom.RemoteVideoFrameArrived -= OnRemoteVideoFrameArrived;
            _rtcRoom.RemoteUserLeaveRoomArrived -= OnRemoteUserLeaveRoom;
            _smallClassTrainingManager.ShareScreenHandler -= OnShareScreen;
            base.Dispose();
        }
    }
}
