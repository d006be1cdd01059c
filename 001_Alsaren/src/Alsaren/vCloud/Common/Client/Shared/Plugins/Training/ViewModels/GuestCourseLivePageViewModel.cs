using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// A guest's course live page: the course live page of the course the guest is connected to, with the picture
    /// the guest pushes as preview, the screen sharing of the small class training and the end of the guest's
    /// live talk (Disconnect).
    /// </summary>
    internal class GuestCourseLivePageViewModel : CourseLivePageViewModel, IGuestCourseLivePageViewModel
    {
        private readonly IPushHelper _pushHelper;
        private readonly ISmallClassTrainingManager _smallClassTrainingManager;
        private readonly IChatLiveManager _chatLiveManager;

        public GuestCourseLivePageViewModel(LocalCourse course) : base(course)
        {
            _pushHelper = AppManager.Instance.GetManager<IPlatformManager>().PushHelper;
            _smallClassTrainingManager = AppManager.Instance.GetManager<ISmallClassTrainingManager>();
            _chatLiveManager = AppManager.Instance.GetManager<IChatLiveManager>();
            _pushHelper.FrameReceived += OnPushFrameReceived;
            _smallClassTrainingManager.ShareScreenHandler += OnShareScreen;
            _chatLiveManager.Disconnected += OnDisconnected;
        }

        /// <summary>
        /// True: the screen is shared (the live window gives way to the full-screen window); false: sharing ended.
        /// </summary>
        public event EventHandler<bool> ShareScreenHandler;

        /// <summary>
        /// The guest's connection to the course has ended.
        /// </summary>
        public event Action Disconnect;

        public event EventHandler<VideoFrameData> BigPreviewImageReceived;

        public event EventHandler<VideoFrameData> SmallPreviewImageReceived;

        /// <summary>
        /// The primary screen's size in pixels, as the live window finds it when loaded.
        /// </summary>
        public int ScreenWidth { get; set; }

        public int ScreenHeight { get; set; }

        private void OnPushFrameReceived(object sender, VideoFrameData e)
        {
            BigPreviewImageReceived?.Invoke(this, e);
            SmallPreviewImageReceived?.Invoke(this, e);
        }

        private void OnShareScreen(object sender, bool success)
        {
            ShareScreenHandler?.Invoke(this, success);
        }

        private void OnDisconnected()
        {
            Disconnect?.Invoke();
        }

        public override void Dispose()
        {
            _pushHelper.FrameReceived -= OnPushFrameReceived;
            _smallClassTrainingManager.ShareScreenHandler -= OnShareScreen;
            _chatLiveManager.Disconnected -= OnDisconnected;
            base.Dispose();
        }
    }
}
