/*
 * Declares the manager that holds the current IDisplayChannel. It asynchronously requests a
 * channel for ExamData at an ImageQuality, changes the quality, clears the display cache and
 * closes the channel. It raises events when the current channel changes, when the loading state
 * flips, and with download progress as a double.
 */
using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IDisplayChannelManager : IClientManager
    {
        event EventHandler CurrentDisplayChannelChanged;
        event EventHandler<bool> IsLoagingStateChanged;

        event EventHandler<double> DownloadProgressChanged;

        void SaveLocalImageStatusUpdate(bool isSaving);

        IDisplayChannel CurrentDisplayChannel { get; }

        Task RequestCreateDisplayChannelAsync(ExamData examData, ImageQuality imageQuality);

        Task ChangeImageQulityAsync(ImageQuality selectedImageQuality);

        Task ClearDisplayCacheAsync();

        Task CloseCurrentDisplayChannelAsync();
    }
}
