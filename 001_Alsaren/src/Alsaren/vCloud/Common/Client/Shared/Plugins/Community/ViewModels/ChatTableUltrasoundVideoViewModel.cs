using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// A consultation terminal's ultrasound picture shown large on another screen (the page
    /// ChatLiveBigTerminalVideoWindow shows); closing it asks its owner to remove it once.
    /// </summary>
    public class ChatTableUltrasoundVideoViewModel : BasePageViewModel, IChatTableUltrasoundVideoModel
    {
        public ChatTableUltrasoundVideoViewModel(UsDualChannelPlayerViewModel currentViewModel)
        {
            CurrentViewModel = currentViewModel;
        }

        public UsDualChannelPlayerViewModel CurrentViewModel { get; }

        public void Close()
        {
            if (!IsClosed)
            {
                OnExecuteClose(null);
            }
        }
    }
}
