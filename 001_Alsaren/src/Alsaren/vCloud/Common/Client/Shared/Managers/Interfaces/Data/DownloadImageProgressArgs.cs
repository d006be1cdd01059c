/*
 * Two small event argument types: one reports a download progress value, the other the index of an
 * image.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public double Progress { get; }
        public DownloadProgressEventArgs(double progress)
        {
            Progress = progress;
        }
    }

    public class DownloadImageIndexArgs : EventArgs
    {
        public int Index { get; }
        public DownloadImageIndexArgs(int index)
        {
            Index = index;
        }
    }
}
