/*
 * Polls the server for newer client packages, downloads them into an "Upgrade" folder and reports
 * them through events. The constructor picks the platform and clears stale packages, and
 * StartCheckNewVersion then runs a background loop that asks for version info and raises
 * NewVersionFound. If the handler sets NeedUpgrade, the loop downloads the file in chunks over a
 * separate connection, checks its MD5 and raises DownloadFinished. The loop runs until Dispose or
 * the finalizer sets _stopped.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Messages.Upgrade;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    internal class Upgrader : IUpgrader
    {
        #region fields

        private readonly ClientLeaf _clientLeaf;
        /// <summary>
        /// Chosen once in the constructor; it drives both the request platform and whether packages
        /// are ".apk" or ".exe".
        /// </summary>
        private readonly UpgradePlatform _clientPlatform;
        private readonly Version _currentVersion;
        private readonly string _upgradeFolder;
        private bool _disposed;
        /// <summary>
        /// Read by the polling loop on a background thread; setting it ends the loop only after the
        /// current ten-minute wait finishes.
        /// </summary>
        private bool _stopped;

        #endregion

        #region events

        public event EventHandler<NewVersionFoundEventArgs> NewVersionFound;
        public event EventHandler<double> Dowloading;
        public event EventHandler<string> DownloadFinished;

        #endregion

        #region implement IUpgrader

        public Upgrader(ClientLeaf clientLeaf)
        {
            _currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

            var platformMgr = AppManager.Instance.GetManager<IPlatformManager>();
            _upgradeFolder = Path.Combine(platformMgr.VCloudFolder, "Upgrade");
            if (!Directory.Exists(_upgradeFolder))
                Directory.CreateDirectory(_upgradeFolder);

            // Runs before _clientLeaf and _clientPlatform are assigned, which works because the
            // cleanup uses only _upgradeFolder and _currentVersion.
            CleanUpgradeFolder();

            _clientLeaf = clientLeaf;

            switch (platformMgr.OSType)
            {
                case OSType.Android:
                    _clientPlatform = UpgradePlatform.Android;
                    break;
                case OSType.PC:
                    _clientPlatform = UpgradePlatform.PC;
                    break;
                case OSType.IOS:
                    _clientPlatform = UpgradePlatform.IOS;
                    break;
                // Any OS type not listed is treated as iOS, so packages are never downloaded for
                // it.
                default:
                    _clientPlatform = UpgradePlatform.IOS;
                    break;
            }
        }

        ~Upgrader()
        {
            DoDispose();
        }

        private void CleanUpgradeFolder()
        {
            try
            {
                var files = Directory.GetFiles(_upgradeFolder, "vCloudUpgrade*.*");
                foreach (var file in files)
                {
                    var needDelete = false;
                    var names = Path.GetFileNameWithoutExtension(file).Split('_');
                    // Names without exactly one underscore are deleted. Two-part names whose
                    // second part does not parse as a version are kept.
                    if (names.Length == 2)
                    {
                        Version version;
                        if (Version.TryParse(names[1], out version))
                        {
                            if (_currentVersion >= version)
                                needDelete = true;
                        }
                    }
                    else
                    {
                        needDelete = true;
                    }

                    if (needDelete)
                    {
                        // Clears attributes such as read-only that would otherwise make
                        // File.Delete throw.
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                // One failing file stops the loop, so the remaining files stay until the next
                // cleanup.
                Logger.WriteLineError(string.Format("CleanUpgradeFolder ex:{0}", ex));
            }
        }

        /// <summary>
        /// Cleans first so that only packages newer than the current version can be returned.
        /// Returns null if none match.
        /// </summary>
        public string GetUpgradePackage()
        {
            CleanUpgradeFolder();

            var ext = _clientPlatform == UpgradePlatform.Android ? "vCloudUpgrade*.apk" : "vCloudUpgrade*.exe";
            return
                Directory.GetFiles(_upgradeFolder, ext)
                    .FirstOrDefault();
        }

        #endregion

        public void StartCheckNewVersion()
        {
            // Runs on the thread pool, so both events are raised off the caller's thread.
            Task.Run(async () =>
            {
                while (!_stopped)
                {
                    var packageInfo = GetNewPackageVersion();
                    if (packageInfo != null)
                    {
                        var exeName = string.Format("vCloudUpgrade_{0}{1}", packageInfo.Version,
                            _clientPlatform == UpgradePlatform.Android ? ".apk" : ".exe");
                        var exePath = Path.Combine(_upgradeFolder, exeName);
                        // Skips versions that are not newer and packages already downloaded, so a
                        // version is offered again each cycle only while its file is missing.
                        if ((_currentVersion < packageInfo.Version) && !File.Exists(exePath))
                        {
                            var eventArg = new NewVersionFoundEventArgs(packageInfo);
                            NewVersionFound?.Invoke(this, eventArg);

                            // Handlers decide through NeedUpgrade. The download runs inline, which
                            // delays the next check until it finishes.
                            if (eventArg.NeedUpgrade && (_clientPlatform != UpgradePlatform.IOS))
                                Download(packageInfo);
                        }
                    }

                    await Task.Delay(TimeSpan.FromMinutes(10.0));
                }
            });
        }

        /// <summary>
        /// Returns null if the server gives no result or any request throws. Both requests pass the
        /// same 10000 value to Send.
        /// </summary>
        private PackageInfo GetNewPackageVersion()
        {
            try
            {
                var request = new GetUpgradeVersionRequest(_clientPlatform, UpgradeType.Client);
                var result = GetUpgradeVersionResult.Convert(_clientLeaf.Send(request, 10000));
                if (result != null)
                {
                    var url = result.UpgradeUrl;
                    var version = result.Version;
                    var md5 = result.FileMD5.GetBytes();

                    //檢查培訓更新進度
                    NotifyCourse(result.ServerTime);

                    var description = GetVersionDescriptionResult.Convert(_clientLeaf.Send(new GetVersionDescriptionRequest(_clientPlatform, UpgradeType.Client, version), 10000))?.Description;
                    return new PackageInfo(version, url, md5) { Description = description };
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Get package info error:{0}", ex));
            }

            return null;
        }

        /// <summary>
        /// Streams the package into a ".tmp" file and renames it only after the stream is closed.
        /// An interrupted download therefore never leaves a file under the final name, which would
        /// make StartCheckNewVersion skip that version.
        /// </summary>
        private void GetClientPackage(ITcpCreator tcpCreator, string packagePath, UpgradePlatform platform,
            UpgradeType type)
        {
            var request = new GetUpgradeFileDataRequest(platform, type);
            var plusTmpPath = packagePath + ".tmp";
            using (var fileStream = File.Create(plusTmpPath))
            {
                // Uses its own connection built from the package URL rather than _clientLeaf, and
                // closes it even if Send throws.
                var clientLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.None, tcpCreator);
                try
                {
                    clientLeaf.Send(request, (sendResult) =>
                    {
                        var result = GetUpgradeFileDataResult.Convert(sendResult.Result);
                        if (result != null)
                        {
                            var buffer = result.FileData.GetBytes();
                            fileStream.Write(buffer, 0, buffer.Length);
                        }

                        // Progress is the chunk index over the chunk count, for example 3 of 10
                        // gives 0.3.
                        var percent = ((double)sendResult.Index / (double)sendResult.Count);
                        Dowloading?.Invoke(this, percent);
                    });
                }
                finally
                {
                    clientLeaf.Close();
                }
            }
            // Placed after the using block because the rename needs the write handle to be
            // released.
            File.Move(plusTmpPath, packagePath);
        }

        private void Download(PackageInfo packageInfo)
        {
            try
            {
                var exeName = string.Format("vCloudUpgrade_{0}{1}", packageInfo.Version,
                    _clientPlatform == UpgradePlatform.Android ? ".apk" : ".exe");
                var exePath = Path.Combine(_upgradeFolder, exeName);

                var tcpCreator = new TcpCreator(packageInfo.Url);
                GetClientPackage(tcpCreator, exePath, _clientPlatform, UpgradeType.Client);

                byte[] fileMD5;
                using (var fileStream = File.Open(exePath, FileMode.Open))
                {
                    fileMD5 = MD5.GetHash(fileStream);
                }

                // DownloadFinished is raised only when the computed hash matches the one the
                // server reported.
                if (packageInfo.FileMD5.SequenceEqual(fileMD5))
                    DownloadFinished?.Invoke(this, exePath);
                else
                {
                    File.Delete(exePath);
                    // Thrown into this method's own catch, so a bad package is only logged and
                    // removed. It will be offered again on the next poll.
                    throw new InvalidDataException("Package is broken.");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Download upgrade package error:{0}", ex));
            }
        }

        /// <summary>
        /// 檢查培訓更新進度
        /// </summary>
        /// <param name="serverTime"></param>
        private void NotifyCourse(DateTime serverTime)
        {
            var _trainingManager = AppManager.Instance.GetManager<ITrainingManager>();
            var _talkManager = AppManager.Instance.GetManager<ITeachingManager>();

            // Either manager may be absent, so each is checked separately.
            if(_trainingManager!=null)
            {
                _trainingManager.CheckCourse(serverTime);
            }
            
            if(_talkManager!=null)
            {
                _talkManager.CheckCourse(serverTime);
            }
            
        }



        #region implement IDisposable

        /// <summary>
        /// Only stops the polling loop. It can be called repeatedly, from Dispose or the finalizer,
        /// without any effect after the first call.
        /// </summary>
        private void DoDispose()
        {
            if (!_disposed)
            {
                _stopped = true;
                _disposed = true;
            }
        }

        public void Dispose()
        {
            DoDispose();

            // Dispose already did the finalizer's only work, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
