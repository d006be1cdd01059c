using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces
{
    /// <summary>
    /// Written from its callers (PlayImageView, DualChannelPlayImageView): a view model whose
    /// capture hands each preview picture, and a second, auxiliary picture, to the view showing it.
    /// </summary>
    public interface IVideoCaptureViewModel
    {
        event EventHandler<VideoFrameData> PreviewImageReceived;

        event EventHandler<VideoFrameData> AuxiliaryImageReceived;
    }
}
