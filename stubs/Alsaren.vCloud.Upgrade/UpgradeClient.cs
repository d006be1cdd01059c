// Stand-in for the upgrade client (Alsaren.vCloud.Upgrade.UpgradeClient): asks the upgrade server which files
// differ, downloads them and puts the ones that need it in place. No upgrade server is reachable from this build,
// so the version check fails as an unreachable server does, and nothing is downloaded.
using System;
using System.Collections.Generic;

namespace Alsaren.vCloud.Upgrade
{
    public class UpgradeClient
    {
        public static UpgradeClient Instance { get; } = new UpgradeClient();

        /// <summary>The files the server at serverAddress has newer than this installation; throws when it can't be asked.</summary>
        public List<string> CheckVersion(string serverAddress)
        {
            throw new InvalidOperationException(string.Format("Upgrade server {0} is unavailable", serverAddress));
        }

        /// <summary>Downloads the files CheckVersion named; throws when the server can't be reached.</summary>
        public void RunUpgrade(List<string> updateFileInfos)
        {
            throw new InvalidOperationException("Upgrade server is unavailable");
        }

        /// <summary>Puts the downloaded files that need special handling in place; none was downloaded.</summary>
        public void RestoreFileList(List<string> updateFileInfos)
        {
            throw new InvalidOperationException("No upgrade files were downloaded");
        }
    }
}
