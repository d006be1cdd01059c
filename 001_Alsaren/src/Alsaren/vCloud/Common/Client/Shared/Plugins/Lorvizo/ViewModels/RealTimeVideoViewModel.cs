using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// The VBox's live picture in local mode: hands on the frames the real-time video manager
    /// receives, and its local-mode close as the end of acquisition.
    /// </summary>
    public class RealTimeVideoViewModel : BasePageViewModel, IRealTimeVideoViewModel
    {
        private readonly IRealTimeVideoManager _realTimeVideoManager;

        public RealTimeVideoViewModel()
        {
            _realTimeVideoManager = AppManager.Instance.GetManager<IRealTimeVideoManager>();
            _realTimeVideoManager.VideoFrameReceived += OnVideoFrameReceived;
            _realTimeVideoManager.OnLocalMiningClose += OnLocalMiningClose;
        }

        public event EventHandler<VideoFrameData> VideoFrameReceived;

        public event EventHandler<bool> CloseAcquisitionNotice;

        /// <summary>
        /// A picture is shown over the live one: the acquisition keys do nothing then.
        /// </summary>
        public bool IsShowImage { get; set; }

        private void OnVideoFrameReceived(object sender, VideoFrameData e)
        {
            VideoFrameReceived?.Invoke(this, e);
        }

        private void OnLocalMiningClose()
        {
            CloseAcquisitionNotice?.Invoke(this, true);
        }

        protected override void DoDispose()
        {
            _realTimeVideoManager.VideoFrameReceived -= OnVideoFrameReceived;
            _realTimeVideoManager.OnLocalMiningClose -= OnLocalMiningClose;
            base.DoDispose();
        }
    }
}
