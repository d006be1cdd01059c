/*
 * Contract for checking for a new version and downloading it; StartCheckNewVersion returns
 * nothing, so callers get results only through the three events.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IUpgrader
    {
        event EventHandler<NewVersionFoundEventArgs> NewVersionFound;
        event EventHandler<double> Dowloading;
        event EventHandler<string> DownloadFinished;

        string GetUpgradePackage();

        void StartCheckNewVersion();
    }
}
