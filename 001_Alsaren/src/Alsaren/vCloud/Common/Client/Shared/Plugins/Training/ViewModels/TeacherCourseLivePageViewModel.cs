using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// The teacher's course live page: the course live page of the course the teacher gives, with the picture the
    /// teacher pushes as preview (big in the live window, small beside a shared screen), the screen sharing of the
    /// small class training and the teacher's live talk with a guest.
    /// </summary>
    internal class TeacherCourseLivePageViewModel : CourseLivePageViewModel, ITeacherCourseLivePageViewModel
    {
        private readonly IPushHelper _pushHelper;
        private readonly ISmallClassTrainingManager _smallClassTrainingManager;
        private bool _isGuestOpen;

        public TeacherCourseLivePageViewModel(LocalCourse course) : base(course)
        {
            IsStudent = false;
            _pushHelper = AppManager.Instance.GetManager<IPlatformManager>().PushHelper;
            _smallClassTrainingManager = AppManager.Instance.GetManager<ISmallClassTrainingManager>();
            TeacherChatLiveManager = AppManager.Instance.GetManager<IChatLiveManager>();
            // The disconnect button shows while a guest is connected.
            DisconCommand = new ButtonCommand(o => TeacherChatLiveManager.Recipient.End(), "Disconnect") { IsVisible = TeacherChatLiveManager.IsChatting };
            _pushHelper.FrameReceived += OnPushFrameReceived;
            _smallClassTrainingManager.ShareScreenHandler += OnShareScreen;
            TeacherChatLiveManager.Recipient.ChatAccepted += OnChatAccepted;
            TeacherChatLiveManager.Disconnected += OnChatDisconnected;
        }

        /// <summary>
        /// True: the screen is shared (the live window gives way to the full-screen window); false: sharing ended.
        /// </summary>
        public event EventHandler<bool> ShareScreenHandler;

        public event EventHandler<VideoFrameData> BigPreviewImageReceived;

        public event EventHandler<VideoFrameData> SmallPreviewImageReceived;

        public IChatLiveManager TeacherChatLiveManager { get; }

        public ButtonCommand DisconCommand { get; }

        /// <summary>
        /// The panel that connects a guest is open.
        /// </summary>
        public bool IsGuestOpen
        {
            get { return _isGuestOpen; }
            set
            {
                if (_isGuestOpen == value)
                {
                    return;
                }
                _isGuestOpen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The course chat beside the full-screen picture.
        /// </summary>
        public ChatTablePageViewModel ChatArea => ChatViewModel;

        private void OnPushFrameReceived(object sender, VideoFrameData e)
        {
            BigPreviewImageReceived?.Invoke(this, e);
            SmallPreviewImageReceived?.Invoke(this, e);
        }

        private void OnShareScreen(object sender, bool success)
        {
            ShareScreenHandler?.Invoke(this, success);
        }

        private void OnChatAccepted(object sender, CurrentChatInfo e)
        {
            DisconCommand.IsVisible = true;
            IsGuestOpen = false;
        }

        private void OnChatDisconnected()
        {
            DisconCommand.IsVisible = false;
        }

        /// <summary>
        /// The teacher leaves the course given (the one the entry marked as taught) before the page closes.
        /// </summary>
        protected override async void OnExecuteClose(object o)
        {
            await AppManager.Instance.GetManager<ITrainingManager>().TeacherLeaveCourseAsync();
            base.OnExecuteClose(o);
        }

        public override void Dispose()
        {
            _pushHelper.FrameReceived -= OnPushFrameReceived;
            _smallClassTrainingManager.ShareScreenHandler -= OnShareScreen;
            TeacherChatLiveManager.Recipient.ChatAccepted -= OnChatAccepted;
            TeacherChatLiveManager.Disconnected -= OnChatDisconnected;
            base.Dispose();
        }
    }
}
