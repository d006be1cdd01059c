/*
 * Declares a disposable channel that serves an exam's images at one ImageQuality. Images are
 * addressed by index, alongside ImageCount. They can be downloaded one at a time with a force
 * flag, all together, or by a set of indexes, and are read back as raw bytes. Events report
 * download progress, the arrival of each indexed image, and completion.
 */
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IDisplayChannel : IDisposable
    {
        event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;
        event EventHandler<DownloadImageIndexArgs> ImageAchieved;

        bool IsConnected { get; }

        event EventHandler ImageDownloaded;

        int ImageCount { get; }

        AlsarenProbe AlsarenProbe { get; }

        ImageQuality ImageQuality { get; }

        ExamData ExamData { get; }

        byte[] GetImageData(int index);

        void DownloadImageData(int index, bool force);

        void DownloadImageDatas();

        void DownloadImageDatas(IEnumerable<int> indexes);
    }
}
