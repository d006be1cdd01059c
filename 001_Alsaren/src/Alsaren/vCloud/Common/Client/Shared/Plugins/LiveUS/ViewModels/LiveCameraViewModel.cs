/*
 * Camera-channel variant of LiveVideoViewModel that starts hidden and not full screen, whichever
 * constructor is used.
 */
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    public class LiveCameraViewModel : LiveVideoViewModel
    {
        #region Ctors

        /// <summary>
        /// The base constructor runs first with the given channelDescription, so passing
        /// TerminalChannel starts terminal playback there; only after that is ChannelDescription
        /// forced to CameraChannel.
        /// </summary>
        public LiveCameraViewModel(string terminalId, string description, ChannelDescription channelDescription) :
            base(terminalId, description, channelDescription)
        {
            IsVisible = false;
            this.ChannelDescription = ChannelDescription.CameraChannel;
            // Replaces the IsFullScreen value of true that the base initialization sets.
            IsFullScreen = false;
        }

        public LiveCameraViewModel()
            : base(ChannelDescription.CameraChannel)
        {
            IsVisible = false; 
            IsFullScreen = false;
        }

        #endregion
    }
}
