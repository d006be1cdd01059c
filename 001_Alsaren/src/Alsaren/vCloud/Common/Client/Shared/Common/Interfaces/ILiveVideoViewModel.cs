/*
 * Internal live video view model: status with its change event, URL, busy, fullscreen and error
 * state, frame callback registration, close, dispose, and error text that can offer retry.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    internal interface ILiveVideoViewModel
    {
        event EventHandler<ActivatorStatus> VideoStatusChanged;

        ActivatorStatus VideoStatus { get; set; }

        string LiveUrl { get; set; }

        bool IsBusy { get; set; }

        bool IsFullScreen { get; set; }

        string ErrorText { get; set; }

        void CloseVideoPlayer();

        void RegisterVideoDataReceiveCallback(Action<VideoFrameData> videoDataReceiveCallback);

        void Dispose();

        void SetErrorText(string errorText, bool isShowRetry = false);
    }
}
