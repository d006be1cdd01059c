/*
 * Gives read access to the images of one exam file at one chosen quality, backed by a local cache
 * file and filled from the server on demand. The constructor opens the cache file named after the
 * file token. When that file is missing or fails to open, it asks the server for a display channel
 * and builds a new cache from the image count and basic data the channel returns. Reads and
 * downloads go to the cache first and request only missing images over a separate download leaf,
 * creating the channel the first time one is needed. Dispose closes the cache, the download leaf
 * and the server channel, logging rather than throwing on failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Display;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client.Display;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    class DisplayChannel : IDisplayChannel
    {
        private readonly VidType _dataType;
        private readonly string _fileToken;
        private string _channelId;
        private readonly ClientLeaf _clientLeaf;
        private ImageCache _imageCache;
        private readonly ITcpCreator _downloadTcpCreator;

        /// <summary>
        /// Set only after the server accepted CreateDisplayChannelRequest; _channelId, _imageCount,
        /// _basicData and _downloadLeaf hold values only once it is true.
        /// </summary>
        private bool _channelCreated;
        private bool _disposed;
        /// <summary>
        /// Set at the start of disposal so IsConnected turns false before cleanup finishes;
        /// volatile so a read on another thread sees the change.
        /// </summary>
        private volatile bool _disposing;
        private int _imageCount;
        private IBuffer _basicData;
        private ClientLeaf _downloadLeaf;
        AlsarenProbe _alsarenProbe;

        public event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;

        public event EventHandler<DownloadImageIndexArgs> ImageAchieved;

        public int ImageCount
        {
            // Read from the cache rather than _imageCount, so it also holds when the cache was
            // opened from disk and no channel was ever created.
            get { return _imageCache.ImageCount; }
        }

        public AlsarenProbe AlsarenProbe
        {
            get
            {
                // Parsed from the cache's basic data on first access and then reused.
                return _alsarenProbe ?? (_alsarenProbe = AlsarenProbe.FromBytes(_imageCache.BasicData));
            }
        }

        public ImageQuality ImageQuality { get; }

        public bool IsConnected
        {
            get { return !_disposing && !_disposed; }
        }

        public ExamData ExamData { get; }

        public DisplayChannel(ClientLeaf clientLeaf, string cacheFolder, ExamData examData, ImageQuality imageQuality, ITcpCreator downloadTcpCreator)
        {
            _clientLeaf = clientLeaf;
            ExamData = examData;
            _dataType = examData.DataType;

            // Takes the first file entry whose quality matches; with no match the constructor
            // throws before touching the cache folder.
            var file = examData.Files.FirstOrDefault(x => x.ImageQuality == imageQuality);
            if (file == null)
            {
                throw new NullReferenceException(
                    string.Format("Not file quality {0} for exam data with id {1}", imageQuality, examData.Id));
            }

            _fileToken = file.FileTokenString;
            _downloadTcpCreator = downloadTcpCreator;

            ImageQuality = imageQuality;

            if (!Directory.Exists(cacheFolder))
            {
                Directory.CreateDirectory(cacheFolder);
            }

            // The cache file is named by the file token's FileName, so each exam file and quality
            // gets its own cache file in the folder.
            var cacheFile = Path.Combine(cacheFolder, file.FileToken.FileName);
            if (File.Exists(cacheFile))
            {
                try
                {
                    _imageCache = ImageCache.OpenCache(cacheFile);
                }
                catch (Exception)
                {
                    // Attributes are reset first because File.Delete throws on a read-only file.
                    // The broken cache is then replaced by a new one built from the server, which
                    // throws in turn if channel creation fails.
                    File.SetAttributes(cacheFile, FileAttributes.Normal);
                    File.Delete(cacheFile);
                    CreateCache(cacheFile);
                }
            }
            else
            {
                CreateCache(cacheFile);
            }
        }

        ~DisplayChannel()
        {
            // Managed members and the server connection may already be finalized here, so only
            // the state flags are set; Dispose performs the cleanup.
            _disposing = true;
            _disposed = true;
        }

        private void CreateCache(string cacheFile)
        {
            // Must run before the cache is created, since the image count and basic data come from
            // the channel response.
            CreateChannel();
            _imageCache = ImageCache.CreateCache(cacheFile, _imageCount);
            _imageCache.InsertBasicData(_basicData.GetBytes());
        }

        private void CreateChannel()
        {
            // Guards against creating a second server channel; once one exists, later calls do
            // nothing.
            if (!_channelCreated)
            {

                // The id only ties together the begin and end log lines of one creation.
                var id = IdHelper.Generate<string>();
                Logger.WriteLineInfo(string.Format("Begin Create DisplayChannel...Id:{0}", id));

                var request = new CreateDisplayChannelRequest(_dataType, _fileToken);
                // Waits for the reply with a timeout of 20000; a reply that does not convert to
                // CreateDisplayChannelSuccess leaves the channel uncreated and throws.
                var response = CreateDisplayChannelSuccess.Convert(_clientLeaf.Send(request, 20000));
                if (response != null)
                {
                    _channelId = response.ChannelId;
                    _imageCount = response.ImageCount;
                    _basicData = response.BasicData;
                    // Downloads use their own ClientLeaf built from the injected TCP creator,
                    // while channel creation and closing stay on the main leaf.
                    _downloadLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, _downloadTcpCreator);
                    _channelCreated = true;
                }
                else
                {
                    _downloadLeaf?.Close();
                    _downloadLeaf = null;
                    throw new InvalidOperationException("Create channel fail");
                }

                Logger.WriteLineInfo(string.Format("End Create DisplayChannel...Id:{0}", id));
            }
        }

        public byte[] GetImageData(int index)
        {
            // A null from the cache means the image is not stored yet. After the download attempt
            // the cache is read again, so a failed download still returns null.
            if (_imageCache.GetImageData(index) == null)
            {
                DownloadImageData(index, false);
            }
            return _imageCache.GetImageData(index);
        }

        public byte[] GetChannelData()
        {
            return _imageCache.BasicData;
        }

        public void DownloadImageData(int index, bool forceDownload)
        {
            // The non-short-circuit | evaluates the cache lookup even when forceDownload is true;
            // either a missing image or a forced refresh leads to a request.
            if ((_imageCache.GetImageData(index) == null) | forceDownload)
            {
                if (!_channelCreated)
                {
                    try
                    {
                        CreateChannel();

                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError(string.Format("Create channel failed:{0}", ex));
                    }
                }

                var request = new GetImageRequest(_channelId, index);
                // Sends one GetImageRequest with a timeout of 10000; a reply that doesn't convert
                // to GetImageSuccess stores nothing and raises no event.
                var response = GetImageSuccess.Convert(_downloadLeaf.Send(request, 10000));
                if (response != null)
                {
                    var imageData = response.ImageData;
                    _imageCache.InsertImageData(index, imageData);
                    // ImageDownloaded is raised only by this single-image path, not by the batch
                    // downloads.
                    OnImageDownloaded();
                }
            }
        }

        public void DownloadImageDatas()
        {
            if (_disposed)
            {
                return;
            }

            // Only images still missing from the whole range are requested; with none missing, no
            // request and no progress event follow.
            var emptyImageIndexes = _imageCache.GetEmptyImageIndexes(0, ImageCount);
            if (emptyImageIndexes.Length > 0)
            {
                if (!_channelCreated)
                {
                    CreateChannel();
                }

                var requests = emptyImageIndexes.Select(imageIndex => new GetImageRequest(_channelId, imageIndex)).ToList();
                var request = new GetImagesRequest(_channelId, requests);
                // The callback receives each result with its position, and the image is stored at
                // the index the reply names.
                _downloadLeaf.Send(request,
                                   sendResult =>
                                   {
                                       var getImage = GetImageSuccess.Convert(sendResult.Result);
                                       if (getImage != null)
                                       {
                                           var imageIndex = getImage.ImageIndex;
                                           var imageData = getImage.ImageData;
                                           _imageCache.InsertImageData(imageIndex, imageData);
                                       }

                                       // Progress counts every result, failed ones included, so
                                       // the last one reports 1.0. For example, the second of four
                                       // results gives (1 + 1) / 4 = 0.5.
                                       var percent = (sendResult.Index + 1) / (double)sendResult.Count;
                                       OnDownloadProgressChanged(new DownloadProgressEventArgs(percent));
                                   });
            }
        }

        public void DownloadImageDatas(IEnumerable<int> indexes)
        {
            if (_disposed)
            {
                return;
            }

            // Materialized once because the indexes are enumerated more than once below.
            var indexArray = indexes.ToArray();
            var emptyIndexes = _imageCache.GetEmptyImageIndexes(indexArray);

            // Except works as a set difference, so an index that is repeated in the input and
            // already cached is announced once. Cached images get ImageAchieved before any
            // download starts.
            var notEmptyIndexes = indexArray.Except(emptyIndexes).ToList();
            if (notEmptyIndexes.Any())
            {
                foreach (var notEmptyIndex in notEmptyIndexes)
                {
                    // Checked before each event so notification stops once the channel is
                    // disposed.
                    if (_disposed)
                    {
                        return;
                    }

                    OnImageAchieved(new DownloadImageIndexArgs(notEmptyIndex));
                }
            }

            if (emptyIndexes.Length > 0)
            {
                if (!_channelCreated)
                {
                    CreateChannel();
                }

                var requests = emptyIndexes.Select(imageIndex => new GetImageRequest(_channelId, imageIndex)).ToList();
                var request = new GetImagesRequest(_channelId, requests);

                // Filled by the download callback and read once Send returns; only indexes listed
                // at that point are announced.
                var achievedIndexes = new List<int>();
                _downloadLeaf.Send(request,
                                   sendResult =>
                                   {
                                       var getImage = GetImageSuccess.Convert(sendResult.Result);
                                       if (getImage != null)
                                       {
                                           var imageIndex = getImage.ImageIndex;
                                           var imageData = getImage.ImageData;
                                           _imageCache.InsertImageData(imageIndex, imageData);
                                           achievedIndexes.Add(imageIndex);
                                       }
                                   });

                if (achievedIndexes.Any())
                {
                    foreach (var notEmptyIndex in achievedIndexes)
                    {
                        if (_disposed)
                        {
                            return;
                        }

                        OnImageAchieved(new DownloadImageIndexArgs(notEmptyIndex));
                    }
                }
            }
        }

        private void CloseChannel()
        {
            Logger.WriteLineInfo("Begin close DisplayChannel...");

            var request = new CloseDisplayChannelRequest(_channelId);
            // Closing goes through the main leaf; a null reply becomes an exception that DoDispose
            // logs.
            if (_clientLeaf.Send(request, 10000) == null)
            {
                throw new InvalidOperationException("Close DisplayChannel fail.");
            }

            Logger.WriteLineInfo("End close DisplayChannel...");
        }

        protected void DoDispose()
        {
            _disposing = true;
            // A second Dispose, or a Dispose after the finalizer has set _disposed, skips all
            // cleanup.
            if (!_disposed)
            {
                if (_imageCache != null)
                {
                    _imageCache.Dispose();
                }

                // Network cleanup runs only for a channel created in this instance; a cache opened
                // from disk has nothing on the server to close.
                if (_channelCreated)
                {
                    if (_downloadLeaf != null)
                    {
                        // Closing the download leaf and closing the server channel each have their
                        // own try, so a failure in one doesn't skip the other.
                        try
                        {
                            _downloadLeaf.Close();
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError(string.Format("Close download leaf fail:{0}", ex));
                        }
                    }

                    try
                    {
                        CloseChannel();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError(string.Format("Close channel fail:{0}", ex));
                    }
                }
            }

            _disposed = true;
        }

        public void Dispose()
        {
            DoDispose();
            // Cleanup is already done, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        public event EventHandler ImageDownloaded;

        protected virtual void OnImageDownloaded()
        {
            ImageDownloaded?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDownloadProgressChanged(DownloadProgressEventArgs e)
        {
            DownloadProgressChanged?.Invoke(this, e);
        }

        protected virtual void OnImageAchieved(DownloadImageIndexArgs e)
        {
            ImageAchieved?.Invoke(this, e);
        }
    }
}
