using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// Page playing a continuing-education video in the course playback window; the course tells
    /// whether screenshots and fast forward are forbidden.
    /// </summary>
    public class VideoPlayerPageViewModel : BasePageViewModel, IVideoPlayerPageViewModel
    {
        public bool ForbiddenScreenShot { get; set; }

        public bool ForbiddenFastPlay { get; set; }

        /// <summary>
        /// Ends the check of the time watched when the window closes. No server message takes the
        /// watched time, so this client runs no such check and there is nothing to end.
        /// </summary>
        public void StopLiveVideoTimeCheck()
        {
        }
    }
}
