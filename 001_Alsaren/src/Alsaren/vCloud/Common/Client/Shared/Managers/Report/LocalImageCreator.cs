/*
 * Produces report images for exam data items. Each item is looked up first in the local data store
 * under "ExamRecordId|Id". On a miss, its exam data cache is synced into a report cache folder. A
 * display channel is then opened at the quality set by a system parameter. Frame 0 is downloaded,
 * and its bytes are stored locally and returned. Items are processed one at a time, and each
 * yields one ImageInfo, even when no image could be made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Report
{
    using ImageInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ImageInfo;

    public class LocalImageCreator
    {
        private readonly ILocalDataManager _localDataManager;
        private readonly IvCloudClientManager _cloudClientManager;
        private readonly ISystemManager _systemManager;

        private static LocalImageCreator _instance;
        /// <summary>
        /// Created on first access. Because the constructor is public, other instances can exist
        /// alongside it.
        /// </summary>
        public static LocalImageCreator Instance => _instance ?? (_instance = new LocalImageCreator());

        public LocalImageCreator()
        {
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _cloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
        }

        public IList<ImageInfo> GetRemoteImages(UploadInfo uploadInfo, IEnumerable<ExamData> examDatas)
        {
            // Keeps the exam data whose Id appears in TerminalDataIds, in the order of examDatas.
            var terminalDatas = examDatas.Where(m => uploadInfo.TerminalDataIds.Contains(m.Id)).ToList();
            return GetRemoteImages(terminalDatas);
        }
        
        public IList<ImageInfo> GetRemoteImages(IEnumerable<ExamData> examDatas)
        {
            // Read once, so the whole batch uses the same quality.
            var imageQuality = GetImageQuality();
            var result = new List<ImageInfo>();
            foreach (var examData in examDatas)
            {
                // .Result blocks the calling thread until each image is finished, so images are
                // built one after another.
                var buffer = CreateReportImage(examData, imageQuality).Result;
                result.Add(buffer);
            }

            return result;
        }

        private async Task<ImageInfo> CreateReportImage(ExamData terminalData, ImageQuality imageQuality)
        {
            // Name is set to the data id. ImageBuffer stays null if creation fails, so callers
            // still get an entry but with no bytes.
            var imageInfo = new ImageInfo
            {
                ExamDataId = terminalData.Id,
                Name = terminalData.Id,
                Type = ImageType.Remote
            };

            var remoteImageInfo =
                _localDataManager.Get<RemoteImage>(terminalData.ExamRecordId + "|" + terminalData.Id);

            if (remoteImageInfo == null)
            {
                try
                {
                    var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
                    var examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
                    var cacheFolder = Path.Combine(platformManager.AccountIdFolder,
                        ReportStorage.ReportFolder, ReportStorage.RemoteCahcheFolder);
                    // The cache is synced into the same folder that is then passed to
                    // CreateDisplayChannelAsync.
                    examDataManager.SyncExamDataCache(terminalData, cacheFolder);

                    var displayChannel =
                        await _cloudClientManager.Lorvizo.CreateDisplayChannelAsync(terminalData, imageQuality, cacheFolder);
                    if (displayChannel != null)
                    {
                        // Only frame 0 is downloaded and used as the report image.
                        displayChannel.DownloadImageData(0, true);
                        var alsarenImage = AlsarenImage.FromBytes(displayChannel.GetImageData(0));
                        displayChannel.Dispose();
                        remoteImageInfo = new RemoteImage
                        {
                            TerminalDataId = terminalData.Id,
                            TerminalRecordId = terminalData.ExamRecordId,
                            ImageBytes = alsarenImage.ImageData,
                        };
                        // Stored so that the next request for the same key takes the cached
                        // branch, without opening a channel.
                        _localDataManager.Store(remoteImageInfo);
                        imageInfo.ImageBuffer = new ByteBuffer(alsarenImage.ImageData);
                    }
                    else
                    {
                        // Nothing is stored here, so a later call for this item tries the remote
                        // path again.
                        Logger.WriteLineError($"create display channel failed by terminalData:{terminalData.Id}, image quality:{imageQuality.ToString()} ");
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and the entry is still returned, without an image
                    // buffer.
                    Logger.WriteLineError(
                        $"Convert remote image from terminaldata id {terminalData.Id} failed: {ex}");
                }                
            }
            else
            {
                imageInfo.ImageBuffer = new ByteBuffer(remoteImageInfo.ImageBytes);
            }

            return imageInfo;
        }

        private ImageQuality GetImageQuality()
        {
            // Low is the default. High is chosen only when the parameter's value is exactly
            // "Quality". A missing parameter or any other value gives Low.
            ImageQuality imageQuality = ImageQuality.Low;
            var urlType =
                _systemManager.GetParameter<EnumStringParameter>(
                    "ImageProcessingPriorType");
            if (urlType != null)
            {
                imageQuality = urlType.Value == "Quality" ? ImageQuality.High : ImageQuality.Low;
            }
            return imageQuality;
        }
    }
}
