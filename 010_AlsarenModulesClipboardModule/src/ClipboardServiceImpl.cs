/*
 * Captures scan images into clip entries, stores them in the local image repository, forwards
 * copies to USB, file server and other destinations, and replays stored clips with their adorners.
 * A public Store call checks the disk, the destination and whether a storage is busy, and may
 * queue an external target name in the ExtraCommand. It then pauses the active visual and runs
 * SaveToHddInternal inside a modal action. That method takes a screen snapshot, builds a
 * ClipImageSource, adds it to the clip list and starts a background task that writes the preview
 * files. When an image storage raises Stored, OnImageStored runs on the main dispatcher, waits on
 * the shared AuxiliaryStorageSync for that preview task, totals the file sizes, raises
 * ClipImageCaptured and hands the file to the CopyFiles task manager for USB or server copying.
 * RegisterImageProviderElement must run before any snapshot, and PostInitialize hooks the freeze
 * and storage events and creates the hidden render window.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UtilityService;
using Infrastructure = Alsaren.Infrastructure;
using Models = Alsaren.Modules.ClipboardModule.Models;
using System.Security;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.RenderModule;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.ManagedNetwork;
using Parameters = Alsaren.Models.Base.Parameters;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Times;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.FourDMode;

#endregion

namespace Alsaren.Modules.ClipboardModule
{
    public class ClipboardServiceImpl : IClipboardService, IPostInitialize
    {
        /// <summary>
        /// Names the lazily created copy task manager and is also passed as the task name for every
        /// USB or server copy started in BeginCopyFiles.
        /// </summary>
        private const string CopyFileTaskManagerName = "CopyFiles";

        /// <summary>
        /// These ids are compared against ImageTypes ids and clip ImageType values to pick
        /// encoders, snapshot kinds and storage checks; IMAGE, JPEGIMAGE and BMPIMAGE are the
        /// still-image types that each get a full-size external snapshot.
        /// </summary>
        private const string IMAGE = "IMAGE";

        private const string JPEGIMAGE = "JpegIMAGE";

        private const string BMPIMAGE = "BmpIMAGE";

        private const string AVI = "AVI";

        private const string VRD = "VRD";

        private const string DICOM = "DICOM";

        /// <summary>
        /// Key of the system setting that IsFtpServiceEnabled reads as a BoolParameter.
        /// </summary>
        private const string FTPEnable = "FTPEnable";

		/// <summary>
		/// Factory for new clip containers, called with the save-on-local flag and an optional
		/// previous clip; the constructor installs a default that ignores both and returns a
		/// DefaultClipImage.
		/// </summary>
		private Func<bool, ClipImageSource, ClipImageSource> _clipImageContainerCreator;

        /// <summary>
        /// Called with the USB root and the file extension of the queued name; its result becomes
        /// the external destination path used in CopyFileToServerOrUsb.
        /// </summary>
        private Func<string, string, string> _usbFilePathGenerator;

        /// <summary>
        /// Called with the server directory and the file extension of the queued name; its result
        /// becomes the server destination path.
        /// </summary>
        private Func<string, string, string> _serverFilePathGenerator;


        /// <summary>
        /// The canvas and its render bitmap are set by RegisterImageProviderElement; the bitmap is
        /// rebuilt on every canvas size change, so a ScanImage snapshot always matches the current
        /// canvas size.
        /// </summary>
        private FrameworkElement _imageCanvas;
        private RenderTargetBitmap _imageRenderBitmap;
        /// <summary>
        /// The print template serves RelayoutScreen and non-still ScanImage snapshots; the image
        /// template serves FullSizeRelayoutScreen snapshots for external copies.
        /// </summary>
        private IScanImageContainer _printTemplate;
        private IScanImageContainer _imgTemplate;

        /// <summary>
        /// Each add or remove runs OnClipImageCollectionChanged, which keeps _imageCaches in step
        /// with this list.
        /// </summary>
        private readonly NotificationList<ClipImageSource> _clipImages;
        /// <summary>
        /// Holds one cache maintainer per clip that supports instant preview; entries are added in
        /// SaveToHddInternal and disposed when the clip leaves _clipImages.
        /// </summary>
        private readonly Dictionary<ClipImageSource, ClipImageCacheMaintainer> _imageCaches = new Dictionary<ClipImageSource, ClipImageCacheMaintainer>();

        /// <summary>
        /// Holds a clip's scaled thumbnail and preview bitmaps; they start as the placeholder
        /// bitmap and are filled once from a background thread, while the lock and disposed flag
        /// make InitializeCache a no-op after Dispose.
        /// </summary>
        internal class ClipImageCacheMaintainer : IDisposable
        {
            private readonly IInstantPreview _image;
            private readonly int _thumbnailWidth;
            private readonly int _previewWidth;
            private readonly object _lockRoot = new object();
            private bool _disposed;
            /// <summary>
            /// A frozen placeholder shared by all maintainers, or null when the icon path is empty;
            /// freezing it lets non-UI threads read it.
            /// </summary>
            private static readonly BitmapImage EmptyBitmap;

            /// <summary>
            /// Loads the NoCache icon once per process; with no path, images start with null
            /// caches.
            /// </summary>
            static ClipImageCacheMaintainer()
            {
                var path = IconRepository.GetIconImage(IconEnum.NoCache);

                
                if (!string.IsNullOrEmpty(path))
                {
                    EmptyBitmap = new BitmapImage(new Uri(path));
                    EmptyBitmap.Freeze();
                }
            }

            /// <summary>
            /// Sets both caches to the placeholder at once so the UI has something to show before
            /// InitializeCache runs.
            /// </summary>
            public ClipImageCacheMaintainer(IInstantPreview image, int thumbnailWidth, int previewWidth)
            {
                if (image == null) throw new ArgumentNullException("image");
                _image = image;
                _thumbnailWidth = thumbnailWidth;
                _previewWidth = previewWidth;

                image.ThumbnailCache = EmptyBitmap;
                image.PreviewCache = EmptyBitmap;
            }

            /// <summary>
            /// Scales the source by width alone and applies the same factor on both axes to keep
            /// the aspect ratio: with a thumbnail width of 120 and a source 960 pixels wide the
            /// ratio is 0.125, so a 960x720 source gives a 120x90 thumbnail. Both results are
            /// frozen so they can be handed to the UI thread after being built on the preview task.
            /// </summary>
            public void InitializeCache(BitmapSource source)
            {
                if (source == null) throw new ArgumentNullException("source");

                lock (_lockRoot)
                {
                    // Dispose may already have cleared the caches; returning here stops a late
                    // preview task from putting bitmaps back on a removed clip.
                    if (_disposed)
                        return;

                    double ratio = (double) _thumbnailWidth/source.PixelWidth;
                    _image.ThumbnailCache = new TransformedBitmap(source, new ScaleTransform(ratio, ratio));
                    _image.ThumbnailCache.Freeze();

                    ratio = (double) _previewWidth/source.PixelWidth;
                    _image.PreviewCache = new TransformedBitmap(source, new ScaleTransform(ratio, ratio));
                    _image.PreviewCache.Freeze();
                }
            }

            /// <summary>
            /// Clears both caches on the image and marks the maintainer disposed under the lock so
            /// a concurrent InitializeCache sees the flag.
            /// </summary>
            public void Dispose()
            {
                if (_disposed)
                    return;

                lock (_lockRoot)
                {
                    _image.ThumbnailCache = null;
                    _image.PreviewCache = null;

                    _disposed = true;
                }
            }
        }

        public event EventHandler<ClipImgEventArgs> ClipImageCaptured;

        public event EventHandler<ImageFilesCreatedEventArgs> ImageFilesCreated;

        public event EventHandler<ClipImageStartDisplayEventArgs> ClipImageStartDisplay;

        public event EventHandler<ClipImageDisplayedEventArgs> ClipImageDisplayed;

        public event EventHandler<CollectionChangedArgs<ClipImageSource>> ClipImagesCollectionChanged;

        public event EventHandler StartManipulateCineloopImage;

        public event EventHandler<ClipImgEventArgs> ClipImgCheckInvalid;

        /// <summary>
        /// Raised inside StoreToHdd after the disk, visual and probe checks pass; a handler that
        /// sets Cancel stops the store before any clip is created.
        /// </summary>
        public event CancelEventHandler StoringClipImage;

        protected virtual void OnClipImageStartDisplay(ClipImageStartDisplayEventArgs e)
        {
            EventHandler<ClipImageStartDisplayEventArgs> clipImageStartDisplay = ClipImageStartDisplay;
            if (clipImageStartDisplay != null) clipImageStartDisplay(this, e);
        }

        public event EventHandler ImagesInUsbQueueChanged;
        public event EventHandler ImagesInServerQueueChanged;
        protected virtual void OnImagesInUsbQueueChanged()
        {
            EventHandler handler = ImagesInUsbQueueChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        protected virtual void OnImagesInServerQueueChanged()
        {
            EventHandler handler = ImagesInServerQueueChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adapts the queue list's change callback to the argument-free ImagesInUsbQueueChanged
        /// event.
        /// </summary>
        private void OnImagesInUsbQueueChanged(object sender, CollectionChangedArgs<SingleImage> e)
        {
            OnImagesInUsbQueueChanged();
        }

        private void OnImagesInServerQueueChanged(object sender, CollectionChangedArgs<SingleImage> e)
        {
            OnImagesInServerQueueChanged();
        }


        public IReadableList<ClipImageSource> ClipImages
        {
            get { return _clipImages; }
        }
        /// <summary>
        /// Lists of pending external copies; entries are added by AddToUsbQueue or AddToServerQueue
        /// and removed by RemoveImageFromQueues when the copy finishes or the store fails.
        /// </summary>
        public IList<SingleImage> ImagesInUsbQueue { get; private set; }
        public IList<SingleImage> ImagesInServerQueue { get; private set; }
        public ClipImageFileOperator ImageFileOperator { get; private set; }
        
        /// <summary>
        /// check if the system is displaying a clip image
        /// </summary>
        public bool IsDisplayingClipImage { get; private set; }

        /// <summary>
        /// check if the system is taking a clip image
        /// </summary>
        public bool IsTakingClipImage { get; private set; }

        /// <summary>
        /// Static, so one lookup is shared by all instances; the property resolves it on first use
        /// and keeps it.
        /// </summary>
        private static IDeviceManager _deviceManager;
        
        private static IDeviceManager DeviceManager
        {
            get { return _deviceManager ?? (_deviceManager = ServiceManager.Instance.GetService<IDeviceManager>()); }
        }

        private ITaskManager _taskManager;

        /// <summary>
        /// Created on first use with the copy task manager name at normal thread priority.
        /// </summary>
        private ITaskManager TaskManager
        {
            get { return _taskManager ?? (_taskManager = new UtilityService.TaskManager(CopyFileTaskManagerName, ThreadPriority.Normal)); }
        }
        private Window _printWindow;
        private IWorkSheetOBMirrorContainer _workSheetObMirrorContainer;
        /// <summary>
        /// Set by RegistClickOnClipboardActionFunc; IsClickOnClipboard returns false while it is
        /// null.
        /// </summary>
        private Func<DependencyObject, bool> _clickOnClipboard;

        #region StoringClipImage

        protected virtual void OnStoringClipImage(CancelEventArgs e)
        {
            CancelEventHandler storingClipImage = StoringClipImage;
            if (storingClipImage != null) storingClipImage(this, e);
        }
        #endregion
        /// <summary>
        /// Raised by StoreImage, StoreVrd and StoreDicom after their checks and before the visual
        /// is paused; setting Cancel ends the store request.
        /// </summary>
        public event CancelEventHandler PreStoreClipImage;
        protected virtual void OnPreStoreClipImage(CancelEventArgs e)
        {
            CancelEventHandler preStoreClipImage = PreStoreClipImage;
            if (preStoreClipImage != null) preStoreClipImage(this, e);
        }
        public void RegisterClipImageContainerCreator(Func<bool, ClipImageSource, ClipImageSource> clipImageContainerCreator)
        {
            _clipImageContainerCreator = clipImageContainerCreator;
        }
        #region ManipulateCineloopImage

        protected virtual void OnStartManipulateCineloopImage()
        {
            EventHandler startManipulateCineloopImage = StartManipulateCineloopImage;
            if (startManipulateCineloopImage != null) startManipulateCineloopImage(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// The constructor installs the default clip creator and path generators; callers can
        /// replace them later through the Register methods.
        /// </summary>
        public ClipboardServiceImpl()
        {
            _clipImages = new NotificationList<ClipImageSource>(OnClipImageCollectionChanged, 4);

            ImagesInUsbQueue = new NotificationList<SingleImage>(OnImagesInUsbQueueChanged, 4);
            ImagesInServerQueue = new NotificationList<SingleImage>(OnImagesInServerQueueChanged, 4);

            ImageFileOperator = new ClipImageFileOperator();
            // Default creator: every clip is a DefaultClipImage, whatever the flag and source clip
            // are.
            Func<bool, ClipImageSource, ClipImageSource> clipImageContainerCreator = (saveOnLocal, source) =>
            {
                return new DefaultClipImage();
            };
            RegisterClipImageContainerCreator(clipImageContainerCreator);
            RegisterUsbFilePathGenerator(DefaultUsbFilePathGenerator);
            RegisterServerFilePathGenerator(DefaultServerFilePathGenerator);

            _sync = new AuxiliaryStorageSync();
            NativeImage.Prefetch();
            // Reads the limit OnImageStored waits for a clip's preview task, with a default of 300
            // seconds.
            _maxWaitSeconds = ResourceManager.GetValue("FactoryDebug", "MaxWaitSecondsIfAuxSaveFail", 300);
        }

        /// <summary>
        /// Runs for each clip list change: disposes and forgets the cache maintainer of every
        /// removed clip, then forwards the change to ClipImagesCollectionChanged subscribers.
        /// </summary>
        private void OnClipImageCollectionChanged(object sender, CollectionChangedArgs<ClipImageSource> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var image in e.RemovedItems)
                {
                    ClipImageCacheMaintainer cacheMaintainer;
                    if (_imageCaches.TryGetValue(image, out cacheMaintainer))
                    {
                        _imageCaches.Remove(image);
                        cacheMaintainer.Dispose();
                    }
                }
            }

            // An empty clip list with leftover caches means a clip was removed without going
            // through this handler; the mismatch is logged and nothing is done about it.
            if (ClipImages.Count == 0 && _imageCaches.Count != 0)
            {
                Logger.WriteLineError("ClipboardServiceImpl._imageCaches is supposed to be empty but now it contains {0} items.", _imageCaches.Count);
            }

            EventHandler<CollectionChangedArgs<ClipImageSource>> handler = ClipImagesCollectionChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Must run after the probe manager and image storages exist, since it subscribes to the
        /// live visual's freeze changes and to every storage's Stored event.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = probeManager.ScanImage;
            var liveVisual = scanImage.LiveVisual;
            if (liveVisual != null)
            {
                liveVisual.FreezedChanged += OnFreezedChanged;
            }

            foreach (var storage in ImageStorageFactory.Storages)
            {
                storage.Stored += OnImageStored;
            }

            // The render host for template snapshots, passed to SnapshotRenderHelper; it sizes to
            // its content, has no chrome, sits at large negative coordinates and stays hidden.
            _printWindow = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                Left = -5000.0,
                Top = -2000.0,
                Title = "ClipboardServiceImpl.TakeSnapShot.TempWindow",
                Visibility = Visibility.Hidden,                
            };
            _printWindow.Show();
        }

        #region ForStoreImage

        /// <summary>
        /// Returns true only when the ExtraCommand carries an explicit StoreDestination; otherwise
        /// it reports HDD and returns false, which BeginCopyFiles treats as nothing to copy.
        /// </summary>
        private bool GetStoreDestination(ExtraCommand extraCommand, out StoreDestinationEnum destination)
        {
            if (extraCommand == null)
            {
                destination = StoreDestinationEnum.HDD;
                return false;
            }
            if (extraCommand.TryGetValue(StoreParameterEnum.StoreDestination, out destination))
            {
                return true;
            }
            destination = StoreDestinationEnum.HDD;
            return false;
        }
        /// <summary>
        /// Starts the external copying for a stored file: it raises ImageFilesCreated for listeners
        /// and, when both an ExternalStoreDesc and a queued file name are present, queues
        /// CopyFileToServerOrUsb on the copy task manager. Exceptions are logged and swallowed so
        /// the storage callback continues.
        /// </summary>
        private void BeginCopyFiles(ExtraCommand extraCommand, string filePath, string imageTypeId)
        {
            try
            {
                if (File.Exists(filePath) && !string.IsNullOrEmpty(imageTypeId))
                {
                    StoreDestinationEnum storeDestination;
                    if (!GetStoreDestination(extraCommand, out storeDestination))
                    {
                        return;
                    }
                    var keepInLocalMachine = extraCommand.GetValue(StoreParameterEnum.KeepFileOnLocalMachine, true);
                    var sameCommand = extraCommand.GetValue(StoreParameterEnum.UploadAfterEndExam, false);
                    var clipImage = extraCommand.GetValue<ClipImageSource>(StoreParameterEnum.ClipImage, null);
                    
                    #region second type auxiliary storage;
                    // Listeners get the destination, keep flag, upload-after-exam flag, file path,
                    // clip and type id, and handle the other kinds of auxiliary storage
                    // themselves.
                    OnImageFilesCreated(new ImageFilesCreatedEventArgs(storeDestination, keepInLocalMachine, sameCommand, filePath, clipImage, imageTypeId));
                    #endregion

                    #region Third type auxiliary storage
                    var externalStorage = extraCommand.GetValue<ExternalStoreDesc>(StoreParameterEnum.ExternalStoreDesc, null);
                    var nameInQueue = extraCommand.GetValue(StoreParameterEnum.FileNameInQueue, string.Empty);
                    
                    // Both values are set only by SaveToHddInternal when ConditionCheck queued a
                    // USB or server file name, so a plain HDD store skips this copy.
                    if (externalStorage != null && 
                        !string.IsNullOrEmpty(nameInQueue))
                    {  
                        TaskManager.StartNewTaskProxy(CopyFileTaskManagerName, taskProxy => CopyFileToServerOrUsb(externalStorage, imageTypeId, filePath, nameInQueue, storeDestination, keepInLocalMachine));
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ClipboardServiceImpl.BeginCopyFiles fail, error:{0}.", ex);
            }
        }

        /// <summary>
        /// Encodes the image as PNG unless the type id is the JPEG or BMP still type, and writes it
        /// to the destination, replacing any existing file.
        /// </summary>
        internal static void SaveImageToUsbOrServer(NativeImage image, string imageTypeId, string detinationPath)
        {
            BitmapEncoder bitmapEncoder = new PngBitmapEncoder();

            if (imageTypeId == JPEGIMAGE)
            {
                bitmapEncoder = new JpegBitmapEncoder();
            }
            else if (imageTypeId == BMPIMAGE)
            {
                bitmapEncoder = new BmpBitmapEncoder();
            }
            // Uses a 32 MiB buffer (32 * 1024 * 1024 bytes) and write-through so the data goes to
            // the device as it is written.
            using (
                FileStream fs = new FileStream(detinationPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite,
                                               32 * 1024 * 1024, FileOptions.WriteThrough))
            {
                bitmapEncoder.Frames.Add(BitmapFrame.Create(image.GetBitmap()));
                bitmapEncoder.Save(fs);
            }
        }

        /// <summary>
        /// Runs on the copy task thread. It writes the external snapshot if one was taken, or else
        /// copies the local file, to a unique path on USB or, under user impersonation, on the
        /// server, and shows a status message.
        /// </summary>
        private void CopyFileToServerOrUsb(ExternalStoreDesc externalStorage, string imageTypeId, string localPath, string fileNameInQueue, StoreDestinationEnum storeDestination, bool keepInLocalMachine)
        {
            try
            {
                string destinationPath = externalStorage.DestinationPath;
                if(string.IsNullOrEmpty(destinationPath))
                {
                    return;
                }
                if (storeDestination == StoreDestinationEnum.USB)
                {
                    string dirName = Path.GetDirectoryName(destinationPath);
                    string fileName = Path.GetFileName(destinationPath);

                    // The target name can already exist, since the default generators name files
                    // to the second, so the name is made unique in the target folder.
                    destinationPath = Utility.GenerateUniqueFilePath(dirName, fileName);
                    using(new AuditTrial("Copy {0} To {1}", localPath ,destinationPath))
                    { 
                        if (externalStorage.Image != null)
                        {
                            SaveImageToUsbOrServer(externalStorage.Image, imageTypeId, destinationPath);
                        }
                        else
                        {
                            AlsarenIO.CopyFile(localPath, destinationPath, 32 * 1024 * 1024);
                        }
                        string drive = Directory.GetDirectoryRoot(destinationPath);
                        // Waits for the removable drive root to go idle before the status says the
                        // image was saved, so the stick is not pulled while writes are pending.
                        DeviceManager.WaitForRemovalbeDriveIdle(drive, 100, 50);
                        string usb = TranslateHelper.Translate("USB",true,false);
                        
                        ShowStatus(string.Format("{0} {1}.",
                                                 TranslateHelper.Translate("ImageSavedTo",true,false),
                                                 usb), false);
                    }
                }
                else
                {
                    // The server branch runs under ServerTest.ImpersonateUser, the same wrapper
                    // ConditionCheck uses when it tests the server.
                    using(new ServerTest.ImpersonateUser())
                    {
                        string dirName = Path.GetDirectoryName(destinationPath);
                        string fileName = Path.GetFileName(destinationPath);

                        destinationPath = Utility.GenerateUniqueFilePath(dirName, fileName);
                        using(new AuditTrial("Copy {0} To {1}", localPath ,destinationPath))
                        {
                            if (externalStorage.Image != null)
                            {
                                SaveImageToUsbOrServer(externalStorage.Image, imageTypeId, destinationPath);
                            }
                            else
                            {
                                AlsarenIO.CopyFile(localPath, destinationPath, 32 * 1024 * 1024);
                            }
                            string server = TranslateHelper.Translate("Server",true,false);
                            ShowStatus(string.Format("{0} {1}.",
                                                     TranslateHelper.Translate("ImageSavedTo",true,false),
                                                     server), false);
                        }
                    }

                }
            }
            finally
            {
                // Runs whether the copy worked or threw: the local file is deleted when it was not
                // meant to be kept, and the queue entry is always removed so the queue does not
                // keep stale items.
                if (!keepInLocalMachine)
                {
                    DeleteFile(localPath);
                }
                RemoveImageFromQueues(fileNameInQueue);
            }
        }
        /// <summary>
        /// Deletes with an audit entry and logs any failure instead of throwing, so a cleanup error
        /// never hides the copy's own result.
        /// </summary>
        private void DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    using(new AuditTrial("Delete file {0}", filePath))
                    {
                        // Read-only or other attributes would make File.Delete fail, so they are
                        // reset to Normal first.
                        File.SetAttributes(filePath, FileAttributes.Normal);
                        File.Delete(filePath);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Exception when delete file {0},detail:{1}", filePath, e);
            }
        }

        #region HandleImageStored

        /// <summary>
        /// Removes the first entry whose FilePath matches, looking in the USB queue first and only
        /// then in the server queue; a name in neither queue changes nothing.
        /// </summary>
        private void RemoveImageFromQueues(string filePath)
        {
            var image = ImagesInUsbQueue.FirstOrDefault(x => x.FilePath == filePath);
            if (image != null)
            {
                ImagesInUsbQueue.Remove(image);
            }
            else
            {
                image = ImagesInServerQueue.FirstOrDefault(x => x.FilePath == filePath);
                if (image != null)
                {
                    ImagesInServerQueue.Remove(image);
                }
            }
        }
        /// <summary>
        /// Finds the clip whose stored file path for the given area and its type's extension equals
        /// filePath, or returns null when the file belongs to no clip in the list.
        /// </summary>
        private ClipImageSource GetClipImage(ReferenceAreaEnum area, string filePath)
        {
            foreach (var imageSource in ClipImages)
            {
                var multiDisplayFormat = (MultiDisplayFormatEnum)imageSource.MultiDisplayFormat;
                // Areas a clip's layout cannot have are skipped: a Single clip only has area A,
                // and a Dual clip has no C or D, so a Dual clip asked about area C is passed over.
                if ((multiDisplayFormat == MultiDisplayFormatEnum.Single && area != ReferenceAreaEnum.A) || (multiDisplayFormat == MultiDisplayFormatEnum.Dual && (area == ReferenceAreaEnum.C || area == ReferenceAreaEnum.D)))
                {
                    continue; 
                }
                var imageType = ImageTypes.GetType(imageSource.ImageType);
                var path = imageSource.GetVisualDataFilePath(area, imageType.FileExtension);
                if (path == filePath)
                {
                    return imageSource;
                }
            }
            return null;
        }

        /// <summary>
        /// Storage callback for every written file; it can arrive on any thread, so work only runs
        /// on the main dispatcher and calls from other threads are re-posted there.
        /// </summary>
        private void OnImageStored(object sender, StoredEventArgs e)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                Logger.ForceWriteLine("OnImageStored Start.");
                var imageType = ImageTypes.GetType(e.ImageTypeId); 
                // Found clips are local clip-list entries; a null result means the file was a
                // device-only store, or a file not tracked per area.
                ClipImageSource clipImage = GetClipImage(e.Area, e.FilePath);
                // On failure a local clip is removed from the list, which also disposes its cache,
                // and ClipImageCaptured reports Fail; a device-only failure just drops its queue
                // entry.
                if (e.Exception != null)
                {
                    if (clipImage != null)
                    {
                        _clipImages.Remove(clipImage);
                        OnClipImageCaptured(new ClipImgEventArgs(clipImage, StoreStatus.Fail, null, true));
                        Logger.WriteLineError("Failed to store image, details:{0}.", e.Exception);
                        ShowStatus("StoreImageFailedStatusText");
                    }
                    else
                    {
                        RemoveImageFromQueues(e.ExtraCommand.GetValue(StoreParameterEnum.FileNameInQueue, string.Empty));
                        Logger.WriteLineError("Failed to store image to device, details:{0}.", e.Exception);
                        ShowStatus("FailedToStoreImageToDeviceStatusText");
                    }
                }
                else
                {
                    if (clipImage != null)
                    {
                        
                        #region In SCU
                        // check Is thumbnail Captured
                        var thumbnailFilePath = clipImage.GetAllVisualDataFilePaths(imageType.FileExtension).Last().Value;
                        // A clip is written as several files, and the last path from
                        // GetAllVisualDataFilePaths is treated as the thumbnail; the size total,
                        // the database event and the copy start only when that last file arrives,
                        // so they run once per clip.
                        var isThumbnailCaptured = e.FilePath == thumbnailFilePath;
                        #endregion

                        #region Calc files' total size
                        if (isThumbnailCaptured)
                        {
                            Logger.ForceWriteLine("Calc files total size.");
                            // Blocks until StorePreviewImage has called End for this clip, or
                            // until _maxWaitSeconds pass, so the preview and auxiliary files exist
                            // before their sizes are added up.
                            _sync.Wait(clipImage, _maxWaitSeconds);

                            foreach (string file in ImageFileOperator.GetAllImageFiles(clipImage))
                            {
                                if (File.Exists(file))
                                {
                                    // Sizes of all files that exist are added onto the clip's
                                    // current ImageSize.
                                    clipImage.ImageSize += (new FileInfo(file)).Length;
                                }
                            }
                            Logger.ForceWriteLine("Calc files total size finished.");
                        }
                        #endregion

                        #region SCU:  Calc scan files' total size
                        if (isThumbnailCaptured)
                        {
                            Logger.ForceWriteLine("Calc scan files size.");
                            clipImage.ImageSizeChanged();
                            Logger.ForceWriteLine("Calc scan files size finished.");
                        }
                        #endregion

                        #region SCU: Insert to DB
                        if (isThumbnailCaptured)
                        {
                            Logger.ForceWriteLine("Insert database.");
                            // ClipImageCaptured with Complete comes before Stored and CanReplay
                            // are set, so handlers still see the clip as not yet stored.
                            OnClipImageCaptured(new ClipImgEventArgs(clipImage, StoreStatus.Complete, null, true));
                            BeginCopyFiles(e.ExtraCommand, e.FilePath, e.ImageTypeId);

                            //set stored flag
                            clipImage.Stored = true;
                            // CanReplay starts false in CreateClipImageContainer and only becomes
                            // true here, which lets DisplayClipImage replay the clip.
                            clipImage.CanReplay = true;
                            Logger.ForceWriteLine("Insert database finished.");
                        }
                        #endregion
                    }
                    else if (!string.IsNullOrEmpty(e.FilePath) && File.Exists(e.FilePath))
                    {
                        // A file not tied to a clip in the list still gets copied; the clip
                        // carried in the ExtraCommand, if any, is marked Stored.
                        BeginCopyFiles(e.ExtraCommand, e.FilePath, e.ImageTypeId);

                        //set stored flag
                        var clip = e.ExtraCommand.GetValue<ClipImageSource>(StoreParameterEnum.ClipImage, null);
                        if (clip != null)
                        {
                            clip.Stored = true;
                        }
                    }
                    Logger.ForceWriteLine("OnImageStored finished.");
                }
                return;
            }

            Logger.ForceWriteLine("OnImageStored Check access of MainDispatcher fail.");
            // Re-posts the same call at Background priority with sender and e as the delegate's
            // arguments; the access check then passes on the dispatcher thread.
            ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, new Action<object, StoredEventArgs>(OnImageStored), sender, new object[]{e});
        }

        /// <summary>
        /// When the live visual is unfrozen, the replayed adorners are cleared from every current
        /// visual so adorners from a replayed clip do not stay on live images.
        /// </summary>
        private void OnFreezedChanged(object sender, EventArgs e)
        {
            var visual = (ILiveVisual) sender;
            if (!visual.Freezed)
            {
                foreach (var v in visual.Manager.ScanImage.CurrentVisuals.Values)
                {
                    v.ClearReplayedAdorners(true);
                }
            }
        }
        #endregion

        #endregion
        #region IClipboardServiceWrap
        /// <summary>
        /// Clearing the clipboard resets the scan image to live through CancelAll; the clip list
        /// itself is not changed.
        /// </summary>
        public void Clear()
        {
            CancelAll();
        }
        /// <summary>
        /// Maps a replay visual to its clip by ImageId; a non-replay visual, or an id not in the
        /// list, gives null.
        /// </summary>
        public ClipImageSource GetClipImage(IVisual visual)
        {
            var replayVisual = visual as IReplayVisual;
            if (replayVisual == null) return null;
            var imageSource = ClipImages.FirstOrDefault(x => (x.ImageId == replayVisual.ClipImageId));

            return imageSource;
        }
        /// <summary>
        /// Puts saved adorners from the clip's adorner tree back onto the current visuals and their
        /// areas. It returns each Guid found in saved property owners mapped to the area it came
        /// back on, and lists those areas in visualAreas.
        /// </summary>
        private Dictionary<Guid,IVisualArea> DisplayAdorners(MultiDisplayFormatEnum displayFormat,AdornerTree adornerTree,out List<IVisualArea> visualAreas, IVisual replayActive)
        {
            Dictionary<Guid, IVisualArea> regensAreaByGuidSavedArea = new Dictionary<Guid, IVisualArea>();

            visualAreas = new List<IVisualArea>();
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
           
            

            IRenderService renderService = ServiceManager.Instance.GetService<IRenderService>();
            // The active replay visual is cleared first so restored adorners are not added on top
            // of ones from a previous replay.
            renderService.ClearReplayedAdornersOnVisual(replayActive);
            var hasIgnoredOthers = false;
            foreach (var key in scanImage.CurrentVisuals.Keys)
            {
                var visualKeyInFileName = "Visual_" + key;
                var currentVisual = scanImage.CurrentVisuals[key];

                #region Special for ECG
                // Visuals with their own replay path, such as ECG, are skipped; since this comes
                // before the Single-format flag, they never count as the first visual.
                var ecgVisual = currentVisual as ISpecialReplayVisual;
                if (ecgVisual != null)
                {
                    continue;
                }
                #endregion
                // In multi-image layouts, other replay visuals lose their old replayed adorners
                // too, as the new clip replaces them.
                if (displayFormat != MultiDisplayFormatEnum.Single && replayActive != currentVisual && currentVisual is IReplayVisual)
                {
                    renderService.ClearReplayedAdornersOnVisual(currentVisual);
                }
                // In Single format only the first visual in the loop is handled as the replay
                // target; any later live or replay visual is skipped, while other visual kinds are
                // still handled.
                if (hasIgnoredOthers && (currentVisual is ILiveVisual || currentVisual is IReplayVisual) )
                {
                    continue;
                }

                VisualAdornerTreeNode visualAdornerTreeNode = null;
                if (adornerTree.ScanImageAdornerTreeNode.VisualAdornerTreeNodes.ContainsKey(visualKeyInFileName))
                {
                    visualAdornerTreeNode = adornerTree.ScanImageAdornerTreeNode.VisualAdornerTreeNodes[visualKeyInFileName];
                }
                // A Single clip has one saved visual node, so the first live or replay visual is
                // swapped for the active replay visual and gets the first node in the tree,
                // whatever key the node was saved under.
                if(displayFormat == MultiDisplayFormatEnum.Single &&(currentVisual is ILiveVisual || currentVisual is IReplayVisual))
                {
                    currentVisual = replayActive;
                    visualAdornerTreeNode = adornerTree.ScanImageAdornerTreeNode.VisualAdornerTreeNodes.Values.FirstOrDefault();
                }
                if (visualAdornerTreeNode != null)
                {
                    foreach (var adorner in visualAdornerTreeNode.Adorners)
                    {
                        if(adorner is BodyPattern)
                        {
                            BodyPattern bodyPattern = adorner as BodyPattern;
                            // A body pattern is restored only when its image exists, either at the
                            // saved path or relative to the configured BodyPatternFolder under the
                            // root path; otherwise it is dropped.
                            if(File.Exists(bodyPattern.ImagePath) || File.Exists(Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "BodyPatternFolder", "..\\etc\\BodyPatterns"), bodyPattern.ImagePath)))
                                currentVisual.BodyPattern = (adorner as BodyPattern);
                        }
                        else
                            currentVisual.Adorners.Add(adorner);
                    }
                    List<IVisualArea> displayAreas = 
                        new List<IVisualArea>(currentVisual.VisualAreas);
                    // A running panorama view adds its tissue area, so adorners saved on that area
                    // can be restored too.
                    IPanoramaViewFunction panoramaViewFunction = ((INamedList<string, IFunction>) currentVisual.SupportedFunctions).TryGetItem("PanoramaViewFunction") as IPanoramaViewFunction;
                    if (panoramaViewFunction != null && panoramaViewFunction.Running)
                    {
                        displayAreas.Add(panoramaViewFunction.TissueArea);
                    }
                    foreach (var area in displayAreas)
                    {
                        if (visualAdornerTreeNode.VisualAreaAdornerTreeNodes.ContainsKey(area.Id))
                        {
                            var val = visualAdornerTreeNode.VisualAreaAdornerTreeNodes[area.Id];
                            foreach (var adorner in val.Adorners)
                            {
                                area.Adorners.Add(adorner);
                            }
                            foreach (var property in val.AdornerPropertyOwners)
                            {
                                // Only property owners with a Guid value are mapped;
                                // Dictionary.Add throws if the same Guid appears on two areas.
                                var guid = property["Guid"];
                                if (guid != null && guid.Value is Guid)
                                {
                                    var value = (Guid)property["Guid"].Value;
                                    regensAreaByGuidSavedArea.Add(value, area);
                                }
                            }
                            visualAreas.Add(area);
                        }
                    }
                }
                // Set after the first handled visual, so the skip at the top of the loop applies
                // from the second visual on.
                if (displayFormat == MultiDisplayFormatEnum.Single)
                {
                    hasIgnoredOthers = true;
                }
            }

            return regensAreaByGuidSavedArea;
        }

        /// <summary>
        /// the maximum wait time if auxiliary output failed.
        /// </summary>
        private readonly int _maxWaitSeconds;

        /// <summary>
        /// Displays the clip image.
        /// </summary>
        /// <param name="needDisplayImage">The need display image.</param>
        public void DisplayClipImage(ClipImageSource needDisplayImage)
        {
            // Replays a stored clip. It shows a status and raises ClipImgCheckInvalid when the
            // clip cannot be replayed, and ignores the call while another replay is running.
            Validator.CheckArgumentNotNull(needDisplayImage, "needDisplayImage");
            
            #region check the availability of image
         
            // Clips that are not stored yet have CanReplay false, so this branch covers clips
            // still being saved.
            if(!needDisplayImage.CanReplay)
            {
                ShowStatus("NotSupportReplayStatusText");
            }
            else
            {
                var scan = ((IClipImageSource)needDisplayImage).ScanInfo;

                // Replay needs the exam through its scan info, and that exam must have a patient.
                if (scan == null || scan.Exam == null || scan.Exam.Patient == null)
                {
                    ShowStatus("NotSupportReplayStatusText");
                    return;
                }

                var isAvailable = true;
                var imageType = ImageTypes.GetType(needDisplayImage.ImageType);
                var filePaths = needDisplayImage.GetAllVisualDataFilePaths(imageType.FileExtension);
                // Every area file must exist and be non-empty; one missing or zero-length file
                // marks the whole clip unavailable.
                foreach (var filePath in filePaths.Values)
                {
                    if (!File.Exists(filePath))
                    {
                        isAvailable = false;
                    }
                    else
                    {
                        var fi = new FileInfo(filePath);
                        if (fi.Length == 0)
                        {
                            isAvailable = false;
                        }
                    }
                }
                if (!isAvailable)
                {
                    ShowStatus("NotSupportReplayStatusText");
                    OnCheckClipImageInvalid(this, new ClipImgEventArgs(needDisplayImage, StoreStatus.None, string.Empty, false));
                    return;
                }
                #endregion
            
                // Guards against a second replay starting while the modal action of the first is
                // still running.
                if(IsDisplayingClipImage) { return; }
                try
                {
                    IsDisplayingClipImage = true;
                    OnClipImageStartDisplay(new ClipImageStartDisplayEventArgs(needDisplayImage));
                    var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();
                    // Replay runs as a modal action; the flag stays set for the whole call and the
                    // finally block clears it even if replay throws.
                    msgService.DoModalAction(() => DisplayClipImageImpl(needDisplayImage, scan.Exam));
                }
                finally
                {
                    IsDisplayingClipImage = false;
                }
            }
        }

        private void OnCheckClipImageInvalid(object sender, ClipImgEventArgs e)
        {
            EventHandler<ClipImgEventArgs> handler = ClipImgCheckInvalid;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Sets the clip's image type as current for the whole replay, then lets a self-replaying
        /// type replay itself or replays the area files through the scan image, restores adorners
        /// and raises ClipImageDisplayed.
        /// </summary>
        private void DisplayClipImageImpl(ClipImageSource needDisplayImage, IExamInfo exam)
        {
            IDisposable imageTypeSetter;
            // A DICOM clip's type setter also gets the .dcm path of area A.
            if (needDisplayImage.ImageType == DICOM)
            {
                var filePath = needDisplayImage.GetVisualDataFilePath(ReferenceAreaEnum.A, ".dcm");
                imageTypeSetter = ImageTypes.CreateCurrentImageTypeSetter(needDisplayImage.ImageType, filePath);
            }
            else
            {
                imageTypeSetter = ImageTypes.CreateCurrentImageTypeSetter(needDisplayImage.ImageType);
            }
            using (imageTypeSetter)
            {
                var clipImage = needDisplayImage;
                var imageType = ImageTypes.GetType(clipImage.ImageType);
                var selfReplayImageType = imageType as ISelfReplayImageType;
                // Image types that handle their own replay skip the file list, the adorners and
                // the ClipImageDisplayed event.
                if (selfReplayImageType != null)
                {
                    selfReplayImageType.Replay(clipImage);
                }
                else
                {
                    var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;

                    var replayFileInfos = new List<ReplayFileInfo>();
                    foreach (var pair in needDisplayImage.GetAllVisualDataFilePaths(imageType.FileExtension))
                    {
                        replayFileInfos.Add(new ReplayFileInfo(pair.Key, pair.Value));
                    }

                    // add live view update options
                    var useLiveUpdate = false;
                    var displayFormat = (int)clipImage.MultiDisplayFormat;
                    var activeArea = (int)clipImage.ActiveArea;
                    // ActiveArea -1 is set by CreateClipImageContainer for multi-area, color, PDI
                    // or 3D captures; replay then uses format 0, area 0 and live update.
                    if(activeArea == -1)
                    {
                        useLiveUpdate = true;
                        displayFormat = 0;
                        activeArea = 0;
                    }

                    // The last argument is true for every non-VRD clip and for VRD clips in
                    // live-update mode; it is false only for a VRD clip with a real active area.
                    var regenerateActive = scanImage.ReplayClipImages(exam, clipImage.ImageId, replayFileInfos,
                                                                      (MultiDisplayFormatEnum) displayFormat,
                                                                      (ReferenceAreaEnum) activeArea,
                                                                      clipImage.ImageType != VrdImageType.Instance.Id || useLiveUpdate);
                    Dictionary<Guid, IVisualArea> regensAreaByGuidSavedArea = null;
                    List<IVisualArea> visualAreas = null;
                    // Adorners are read from the first area file's adorner file; with none,
                    // DisplayAdorners is skipped and the event carries null maps.
                    var adornerTree = ClipImageFileOperator.LoadAdorners(replayFileInfos[0].FilePath);
                    if (adornerTree != null)
                    {
                        var active = scanImage.ActiveVisual;
                        // If replay rebuilt an area, that visual receives the active-visual
                        // adorners instead of the scan image's active visual.
                        if (regenerateActive != ReferenceAreaEnum.None)
                        {
                            active = scanImage.CurrentVisuals[regenerateActive];
                        }
                        regensAreaByGuidSavedArea = DisplayAdorners((MultiDisplayFormatEnum)clipImage.MultiDisplayFormat, adornerTree, out visualAreas, active);
                    }

                    var clipImageDisplayedEventArgs = new ClipImageDisplayedEventArgs(needDisplayImage, regensAreaByGuidSavedArea, visualAreas);
                    TriggerClipImageDisplayed(clipImageDisplayedEventArgs);
                }
            }
        }

        private void TriggerClipImageDisplayed(ClipImageDisplayedEventArgs e)
        {
            EventHandler<ClipImageDisplayedEventArgs> handler = ClipImageDisplayed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Returns a VisualPauser whose Dispose restores the visual; the store methods use it in a
        /// using block so the visual holds still while it is captured.
        /// </summary>
        private IDisposable CreateVisualPauser(IVisual visual)
        {
            return new VisualPauser(visual);
        }
        /// <summary>
        /// Freezes a live visual, or pauses a playing cine, on creation and undoes exactly that
        /// change on Dispose, remembering the original state.
        /// </summary>
        private class VisualPauser : IDisposable
        {
            private readonly IVisual _visual;
            private readonly BaseState _state;
            private readonly bool _resetLive;
            private readonly bool _resetCine;
            private bool _duplexOrTriplex = false;

            public VisualPauser(IVisual visual)
            {
                _visual = visual;
                _state = _visual.State;

                var liveVisual = visual as ILiveVisual;
                if (liveVisual != null)
                {
                    // A live visual that is not already FreezedSingle is forced to it and flagged
                    // to be restored, so a frozen one is left alone.
                    if (_state != VisualStates.FreezedSingle)
                    {
                        liveVisual.ForceChangeState(VisualStates.FreezedSingle);
                        _resetLive = true;
                    }
                    // A live visual with Doppler is treated as duplex or triplex; on restore it
                    // goes through TissueFreeze before returning to its old state.
                    if (_state == VisualStates.Live && liveVisual.Doppler != null)
                    {
                        _duplexOrTriplex = true;
                    }
                }
                else if (_visual.CinePlayer != null && _visual.State == VisualStates.FreezedCine)
                {
                    _visual.CinePlayer.Pause();
                    _resetCine = true;
                }
            }

            public void Dispose()
            {
                // Restores only what the constructor changed: a live visual goes back to its saved
                // state and a paused cine plays again.
                if (_resetLive)
                {
                    var liveVisual = _visual as ILiveVisual;
                    if (liveVisual != null)
                    {
                        if (_duplexOrTriplex)
                        {
                            liveVisual.ForceChangeState(VisualStates.TissueFreeze);
                        }
                        liveVisual.ForceChangeState(_state);
                    }
                }
                if (_resetCine)
                {
                    _visual.CinePlayer.Play();
                }
            }
        }

        /// <summary>
        /// Carries a clip, its cache maintainer (null when the clip has no instant preview) and its
        /// snapshot to StorePreviewImage through the task proxy's Tag.
        /// </summary>
        private class PreviewStoreContext
        {
            public ClipImageSource ClipImage { get; private set; }

            public ClipImageCacheMaintainer Cache { get; private set; }

            public NativeImage NativeImage { get; private set; }

            public PreviewStoreContext(ClipImageSource clipImage, ClipImageCacheMaintainer cache, NativeImage snapshot)
            {
                ClipImage = clipImage;
                Cache = cache;
                NativeImage = snapshot;
            }
        }

        /// <summary>
        /// True when the active visual's panorama function is acquiring or reviewing;
        /// SaveToHddInternal then changes the saved states.
        /// </summary>
        private bool IsPanoramaViewFunctionRunning()
        {
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var panoramaViewFunction = ((INamedList<string, IFunction>) scanImage.ActiveVisual.SupportedFunctions).TryGetItem("PanoramaViewFunction") as IPanoramaViewFunction;
            var isRunning = panoramaViewFunction != null &&
                            (panoramaViewFunction.RunningPhase == RunningStatus.Acquisition || panoramaViewFunction.RunningPhase == RunningStatus.Review);
            return isRunning;
        }
        #region StoreVrd
        /// <summary>
        /// Stores the current visuals as a VRD, or as FlowMAM when tissue time motion is flow M,
        /// after the states are changed by ChangeStates and 4D auto volume, with the active visual
        /// paused inside a modal action.
        /// </summary>
        public void StoreVrdToHddImpl(ExtraCommand extraCommand, bool keepFileOnLocalMachine)
        {
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;

            var activeVisual = scanImage.ActiveVisual;
            // VRD
            var states = scanImage.CurrentVisuals.ToDictionary(x => x.Key, x => x.Value.State);
            ChangeStates(extraCommand, states);
            // VRD end

            #region changestate for 4d auto volume
            var threeD = activeVisual.ActiveMode as I4D;
            // For a 4D auto volume the active area is stored as FreezedCine, whatever the
            // ExtraCommand asked for.
            if (threeD != null && threeD.Auto4DVolume)
            {
                states[activeVisual.AreaIndicator] = VisualStates.FreezedCine;
            }
            #endregion

            // The states were read before pausing, so the pauser's freeze does not change what is
            // stored.
            using (CreateVisualPauser(activeVisual))
            {
                var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();
                msgService.DoModalAction(
                    () =>
                    {
                        using(new AuditTrial("Store {0} To HDD", VRD))
                        {//For Flow AMM or SE, we need to store some extra adorners
                            using (ImageTypes.CreateCurrentImageTypeSetter(activeVisual.TissueTimeMotion is IFlowM ? "FlowMAM" : VRD))
                            {
                                StoreToHdd(states, keepFileOnLocalMachine, extraCommand);
                            }
                        }
                    });
            }
        }
        #endregion
        #region 2.0 alpha 10.2.8 (REQ-38583):Add Store Previous Parameter Into KeyParameter.xml
        /// <summary>
        /// Rewrites every state from the ExtraCommand flags: ConvertToThumbnail sets all to
        /// FreezedSingle, then ReserveOptimization sets all to Live. With both flags set,
        /// ReserveOptimization runs second, so every area ends as Live.
        /// </summary>
        static internal void ChangeStates(ExtraCommand extraCommand, Dictionary<ReferenceAreaEnum, BaseState> states)
        {
            bool ConvertToThumbnail = extraCommand.GetValue(StoreParameterEnum.ConvertToThumbnail, false);
            if (ConvertToThumbnail)
            {
                // The keys are copied first because setting dictionary values while enumerating
                // the dictionary itself would throw.
                var keys = new List<ReferenceAreaEnum>(states.Keys);
                foreach (var key in keys)
                {
                    states[key] = VisualStates.FreezedSingle;
                }
            }
            bool ReserveOptimization = extraCommand.GetValue(StoreParameterEnum.ReserveOptimization, false);
            if (ReserveOptimization)
            {
                var keys = new List<ReferenceAreaEnum>(states.Keys);
                foreach (var key in keys)
                {
                    states[key] = VisualStates.Live;
                }
            }
        }
        #endregion
        #endregion
        #region OpticalStore
        /// <summary>
        /// Same flow as the VRD store but with the DICOM type set as current; the states go through
        /// ChangeStates before pausing.
        /// </summary>
        private void StoreDicomToHddImpl(ExtraCommand extraCommand, bool keepFileOnLocalMachine)
        {
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var activeVisual = scanImage.ActiveVisual;
            // SCU: states are acquired from scanImage.CurrentVisuals 
            var states = scanImage.CurrentVisuals.ToDictionary(x => x.Key, x => x.Value.State);
            // SCU: according to the user's deload config, decide whether to change the states or not
            ChangeStates(extraCommand, states);
            using (CreateVisualPauser(activeVisual))
            {
                var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();

                // generate the dicom file
                msgService.DoModalAction(() =>
                    {
                        using(new AuditTrial("Store {0} To HDD", DICOM))
                        {
                            using (ImageTypes.CreateCurrentImageTypeSetter(DICOM))
                            {
                                StoreToHdd(states, keepFileOnLocalMachine, extraCommand);
                            }
                        }
                    });
            }
        }
        /// <summary>
        /// Chooses the image type id: the still type from StoreImageType (PNG by default), or AVI
        /// when any visual is not FreezedSingle. A 3D mode past pre-3D decides by SupportMovie
        /// instead, and ConvertToThumbnail or ReserveOptimization always force the still type.
        /// </summary>
        private string AutoImageType(ExtraCommand extraCommand)
        {
            string preImageType = IMAGE;
            switch (extraCommand.GetValue(StoreParameterEnum.StoreImageType, StoreImageTypeEnum.PNG))
            {
                case StoreImageTypeEnum.PNG:
                    preImageType = IMAGE;
                    break;
                case StoreImageTypeEnum.JPEG:
                    preImageType = JPEGIMAGE;
                    break;
                case StoreImageTypeEnum.BMP:
                    preImageType = BMPIMAGE;
                    break;
                default:
                    break;
            }

            var service = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = service.ScanImage;
            var activeVisual = scanImage.ActiveVisual;
            var states = scanImage.CurrentVisuals.ToDictionary(x => x.Key, x => x.Value.State);
            // For example, two visuals with one in FreezedCine give AVI, while all visuals in
            // FreezedSingle with JPEG asked for give JpegIMAGE.
            string imageType = states.All(x => x.Value == VisualStates.FreezedSingle) ? preImageType : AVI;
          
            var threeDMode = (activeVisual.ActiveMode as IThreeD);
            if (threeDMode != null && !threeDMode.InPre3D)
            {
                imageType = SupportMovie(threeDMode) ? AVI : preImageType;
            }
            var convertToThumbnail = extraCommand.GetValue(StoreParameterEnum.ConvertToThumbnail, false);
            var reserveOptimization = extraCommand.GetValue(StoreParameterEnum.ReserveOptimization, false);
            if(convertToThumbnail || reserveOptimization)
            {
                imageType = preImageType;
            }

            return imageType;
        }

        /// <summary>
        /// Stores the given image type from the unmodified current states; unlike the VRD and DICOM
        /// paths it does not call ChangeStates.
        /// </summary>
        private void StoreImageToHddImpl(ExtraCommand extraCommand, string imageTypeId, bool keepFileOnLocalMachine)
        {
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var activeVisual = scanImage.ActiveVisual;
            var states = scanImage.CurrentVisuals.ToDictionary(x => x.Key, x => x.Value.State);
            using (CreateVisualPauser(activeVisual))
            {
                var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();

                msgService.DoModalAction(() =>
                {using(new AuditTrial("Store {0} To HDD", imageTypeId))
                {
                    using (ImageTypes.CreateCurrentImageTypeSetter(imageTypeId))
                    {
                        StoreToHdd(states, keepFileOnLocalMachine, extraCommand);
                    }
                }});
            }
        }
        #endregion

        #region StoreOperations
        /// <summary>
        /// Decides whether a 3D capture is stored as a movie: STIC uses its cine save parameter, 3D
        /// uses Auto3DCine, and 4D needs Live4D or auto volume. The checks run in that order, so a
        /// mode with several interfaces is decided by the first match.
        /// </summary>
        private static bool SupportMovie(IThreeD threeDMode)
        {
            if (threeDMode == null) return false;
            var stic = threeDMode as IStic;
            if (stic != null)
            {
                return ((IMode) stic).Parameters.GetItem<Parameters.BoolParameter>(RecordParams.STIC_CineSticSaveOption_B_14123).Value;
            }
            var mode = threeDMode as I3D;
            if (mode != null)
            {
                return mode.Auto3DCine;
            }
            var fourD = threeDMode as I4D;
            if (fourD != null)
            {
                return fourD.FourDState == FourDModeStates.Live4D || fourD.Auto4DVolume;
            }
            return false;
        }
        /// <summary>
        /// Needs at least one USB volume; with none it logs and shows a status, and with no device
        /// manager it returns false silently.
        /// </summary>
        private static bool HasUsbDriver()
        {
            if (DeviceManager != null)
            {
                var usbVolumes = DeviceManager.RetrieveStorageVolumes(StorageVolumeType.USB);
                if (usbVolumes.Count < 1)
                {
                    Logger.WriteLineWarning("No USB stick exists.");
                    ShowStatus("NoUsbDiskStatusText");
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Appends the destination as a StoreDestination command; GetStoreDestination and
        /// BeginCopyFiles later read it back from the same ExtraCommand.
        /// </summary>
        private static void ExtraCommandForStoreDestination(StoreDestinationEnum storeDestination, ExtraCommand extraCommand)
        {
            if (extraCommand == null)
            {
                extraCommand = new ExtraCommand();
            }
            var storeCommand = new StoreCommand<StoreDestinationEnum>(StoreParameterEnum.StoreDestination, storeDestination);
            extraCommand.Commands.Add( storeCommand );
        }
        /// <summary>
        /// Fails with a status when no server path is configured, and fails quietly when
        /// ServerTest.Run cannot reach the path.
        /// </summary>
        private bool ServerReachable()
        {
            if (DeviceManager != null)
            {
                if (String.IsNullOrEmpty(DeviceManager.ServerPath))
                {
                    Logger.WriteLineWarning("No Server exists.");
                    ShowStatus("NoServerPathStatusText");
                    return false;
                }
                if (!ServerTest.Run(DeviceManager.ServerPath)) 
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes to the status bar if that service exists; by default the text is a key passed
        /// through TranslateHelper.
        /// </summary>
        private static void ShowStatus(string statusText, bool needTranslate = true)
        {
            var statusBar = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
            if (statusBar != null)
            {
                statusBar.StatusText = needTranslate ? TranslateHelper.Translate(statusText) : statusText;
            }
        }
        private bool IsFtpServiceEnabled()
        {
            var sysSettingmanager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            Parameters.BoolParameter parameter = sysSettingmanager.Parameters.TryGetItem(FTPEnable) as Parameters.BoolParameter;
            if (parameter != null && parameter.Value)
            {
                return true;
             }
            else
            {
                ShowStatus("NoFtpService");
                return false;
            }
        }
        private bool IsDicomServiceEnabled()
        {
            var sysSettingmanager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            Parameters.BoolParameter parameter = sysSettingmanager.Parameters.TryGetItem(SysSettingParamKeys.DICOMEnableStorage) as Parameters.BoolParameter;
            if (parameter != null && parameter.Value)
                {
                    return true;
                }
                else
                {
                    ShowStatus("NoDICOMStorageService");
                    return false;
                }
        }
        /// <summary>
        /// Gatekeeper for all Store calls. It needs the HDD, tags the ExtraCommand with the
        /// destination, then checks that destination and queues USB or server targets. HDD always
        /// passes, DICOM server and VCloud accept only DICOM format, and an unknown destination
        /// fails.
        /// </summary>
        private bool ConditionCheck(StoreFileFormat format,StoreDestinationEnum destination,string imageType, ExtraCommand extraCommand = null)
        {
            #region SCU: check HDD, we do not want the user to store the img while HDD is not available
            if (!IsHDDAvailable()) { return false; }
            #endregion

            #region normal user check
            // The destination is added before the checks, so it is in the ExtraCommand even when a
            // check below fails.
            ExtraCommandForStoreDestination(destination, extraCommand);
            switch(destination)
            {
            case StoreDestinationEnum.DICOMImageServer:
                {
                    if (!IsDicomServiceEnabled()) { return false; }
                    return format == StoreFileFormat.DICOM;
                }
            case StoreDestinationEnum.FileServer:
                {
                    // The reachability test and the queueing run under impersonation; the server
                    // entry is added whether or not DeviceManager gave a path.
                    using(new ServerTest.ImpersonateUser())
                    {
                        if(!ServerReachable()) { return false; }
                        AddToServerQueue(imageType, extraCommand);
                    }
                    return true;
                }
            case StoreDestinationEnum.FtpServer:
                {
                    if(!IsFtpServiceEnabled()) { return false; }
                    return true;
                }
            case StoreDestinationEnum.USB:
                {
                    if(!HasUsbDriver()) { return false; }
                    return AddToUsbQueue(imageType, extraCommand);
                }
            case StoreDestinationEnum.HDD:
                {
                    return true;
                }
            case StoreDestinationEnum.VCloudServer:
                {
                    return format == StoreFileFormat.DICOM;
                }
            }
            return false;
            #endregion
        }

        /// <summary>
        /// Queues a USB target named by local time to the millisecond plus the type's extension at
        /// the USB root, and records that name as FileNameInQueue. It returns false when there is
        /// no device manager or no USB volume.
        /// </summary>
        private bool AddToUsbQueue(string imageType, ExtraCommand extraCommand)
        {
            if(DeviceManager!=null)
            {
                var usb = DeviceManager.RetrieveStorageVolume(StorageVolumeType.USB);
                if (usb != null)
                {
                // The 17-digit invariant-culture timestamp keeps names unique between stores a
                // millisecond or more apart; the name also serves as the queue key
                // RemoveImageFromQueues matches on.
                string destinationFile = DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture.DateTimeFormat) + ImageTypes.GetType(imageType).FileExtension;

                destinationFile = Path.Combine(usb.RootDirectory.FullName, destinationFile);
                    ImagesInUsbQueue.Add(new SingleImage(usb.Name,destinationFile));
                    
                    if (extraCommand == null)
                    {
                        extraCommand = new ExtraCommand(); 
                    }
                    var storeCommand = new StoreCommand<string>(StoreParameterEnum.FileNameInQueue,destinationFile);
                    extraCommand.Commands.Add(storeCommand);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same as AddToUsbQueue but under the configured server path, with no volume check.
        /// </summary>
        private void AddToServerQueue(string imageType, ExtraCommand extraCommand)
        {
            if (DeviceManager != null)
            {
                string serverPath = DeviceManager.ServerPath;
                
                var destinationFile = DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture.DateTimeFormat) + ImageTypes.GetType(imageType).FileExtension;
                destinationFile = Path.Combine(serverPath, destinationFile);

                ImagesInServerQueue.Add(new SingleImage(serverPath, destinationFile));
                if (extraCommand == null)
                {
                    extraCommand = new ExtraCommand(); 
                }
                
                var storeCommand = new StoreCommand<string>(StoreParameterEnum.FileNameInQueue,destinationFile);
                extraCommand.Commands.Add(storeCommand);
            }
        }

        /// <summary>
        /// Entry point for still or movie stores. The checks run in order: multi-patient replay,
        /// busy AVI or DICOM storage, ConditionCheck, then the PreStoreClipImage veto; the pauser
        /// and modal store come last.
        /// </summary>
        public void StoreImage(StoreDestinationEnum destination, ExtraCommand extraCommand)
        {
            #region 2.0 alpha 10.2.8 (REQ-38583):Add Store Previous Parameter Into KeyParameter.xml
            // KeepFileOnLocalMachine defaults to true; when set, a store is refused while the
            // replayed images come from more than one patient, and it also becomes the
            // saveOnLocalMachine flag.
            var confirmPermitSwitch = extraCommand.GetValue(StoreParameterEnum.KeepFileOnLocalMachine, true);
            if (confirmPermitSwitch)
            {
                var service = ServiceManager.Instance.GetService<IProbeManager>();
                bool isAvalia = service.ScanImage.AreReplayImagesFromMultiPatients();
                if (isAvalia)
                {
                    ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("KeyNotAvailable");
                    return;
                }
            }
            #endregion

            var imageType = AutoImageType(extraCommand);
            // A file still being written by the AVI or DICOM storage blocks a new store until that
            // storage finishes.
            if (!IsAviAndDicomAvaliable())
            {
                ShowStatus("WaitForPreviousStorage");
                return;
            }

            
            if (!ConditionCheck(StoreFileFormat.AviOrImage, destination, imageType, extraCommand))
            {
                return;
            }


            var ca = new CancelEventArgs();
            OnPreStoreClipImage(ca);
            if (ca.Cancel)
            {
                return;
            }

            StoreImageToHddImpl(extraCommand, imageType, confirmPermitSwitch);
        }
        /// <summary>
        /// Same sequence as StoreImage with the VRD type and format, but without the busy-storage
        /// check.
        /// </summary>
        public void StoreVrd(StoreDestinationEnum destination, ExtraCommand extraCommand)
        {
            #region 2.0 alpha 10.2.8 (REQ-38583):Add Store Previous Parameter Into KeyParameter.xml
            var confirmPermitSwitch = extraCommand.GetValue(StoreParameterEnum.KeepFileOnLocalMachine, true);
            if (confirmPermitSwitch)
            {
                var service = ServiceManager.Instance.GetService<IProbeManager>();
                bool isAvalia = service.ScanImage.AreReplayImagesFromMultiPatients();
                if (isAvalia)
                {
                    ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("KeyNotAvailable");
                    return;
                }
            }
            #endregion

            if (!ConditionCheck(StoreFileFormat.VRD, destination, VRD, extraCommand))
            {
                return;
            }

            var ca = new CancelEventArgs();
            OnPreStoreClipImage(ca);
            if (ca.Cancel)
            {
                return;
            }

            StoreVrdToHddImpl(extraCommand, confirmPermitSwitch);
        }
        /// <summary>
        /// Returns false while the AVI or the DICOM storage is still creating a file; a type or
        /// storage that does not exist counts as free.
        /// </summary>
        private bool IsAviAndDicomAvaliable()
        {
            IImageType imageType = ImageTypes.GetType(AVI);
            if (imageType != null)
            {
                IImageStorage storage = ImageStorageFactory.GetImageStorage(imageType);
                if (storage != null && storage.IsCreatingFile)
                {
                    return false;
                }

            }
            imageType = ImageTypes.GetType(DICOM);
            if (imageType != null)
            {
                IImageStorage storage = ImageStorageFactory.GetImageStorage(imageType);
                if (storage != null && storage.IsCreatingFile)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks that the DICOM type resolves to itself and has a storage, then that the storage
        /// is idle, and shows the status key of whichever check failed.
        /// </summary>
        private bool CheckStoreDICOMAvaliable()
        {
            string msg = string.Empty;
            bool isAvaliable = true;

            IImageType imageType = ImageTypes.GetType(DICOM);
            if (imageType.Id != DICOM)
            {
                msg = "NotSupportDICOMStorage";
                isAvaliable = false;
            }

            IImageStorage storage = ImageStorageFactory.GetImageStorage(imageType);
            if (storage == null)
            {
                msg = "NotSupportDICOMStorage";
                isAvaliable = false;
            }
            // The isAvaliable test comes first so a null storage is never dereferenced.
            if (isAvaliable && storage.IsCreatingFile)
            {
                msg = "WaitForPreviousStorage";
                isAvaliable = false;
            }

            if (!isAvaliable)
            {
                ShowStatus(msg);
            }
            return isAvaliable;
        }

        /// <summary>
        /// DICOM entry point: besides the StoreImage checks it needs CheckStoreDICOMAvaliable, and
        /// it adds the DICOMSpecialCompress setting as DeviceModelNameReplaceableComment before
        /// storing.
        /// </summary>
        public void StoreDicom(StoreDestinationEnum destination, ExtraCommand extraCommand)
        {
            #region 2.0 alpha 10.2.8 (REQ-38583):Add Store Previous Parameter Into KeyParameter.xml
            var confirmPermitSwitch = extraCommand.GetValue(StoreParameterEnum.KeepFileOnLocalMachine, true);
            if (confirmPermitSwitch)
            {
                var service = ServiceManager.Instance.GetService<IProbeManager>();
                bool isAvalia = service.ScanImage.AreReplayImagesFromMultiPatients();
                if (isAvalia)
                {
                    ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("KeyNotAvailable");
                    return;
                }
            }
            #endregion

            if (!IsAviAndDicomAvaliable())
            {
                ShowStatus("WaitForPreviousStorage");
                return;
            }

            if (!CheckStoreDICOMAvaliable())
            {
                return;
            }

            if (!ConditionCheck(StoreFileFormat.DICOM, destination, DICOM, extraCommand))
            {
                return;
            }

            var ca = new CancelEventArgs();
            OnPreStoreClipImage(ca);
            if (ca.Cancel)
            {
                return;
            }

            #region SCU: DICOM img should be setted to replaceable comment deviceModelName
            // The command is added only when the setting exists; its parameter is cast directly to
            // BoolParameter.
            var setting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (setting != null)
            {
                Parameters.ParameterBase parameter = setting.Parameters.TryGetItem("DICOMSpecialCompress");
                if (parameter != null)
                {
                    var value = ((Parameters.BoolParameter)parameter).Value;
                    var storeCommand = new StoreCommand<bool>(StoreParameterEnum.DeviceModelNameReplaceableComment, value);
                    extraCommand.Commands.Add(storeCommand);
                }
            }
            #endregion

            StoreDicomToHddImpl(extraCommand, confirmPermitSwitch);
        }
        #endregion
        #region RegisterFilePathGenerator
        /// <summary>
        /// Builds a path in a folder named for the current date, creating the folder if needed,
        /// with the time to the second as the file name; two stores in the same second get the same
        /// name, which the caller makes unique.
        /// </summary>
        private string DefaultUsbFilePathGenerator(string usbPath, string fileExtension)
        {
            string dir = Path.Combine(usbPath, DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture.DateTimeFormat));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string fileName = DateTime.Now.ToString("HH-mm-ss", CultureInfo.InvariantCulture.DateTimeFormat) + fileExtension;
            return Path.Combine(dir, fileName);
        }
        private string DefaultServerFilePathGenerator(string serverPath, string fileExtension)
        {
            string dir = Path.Combine(serverPath, DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture.DateTimeFormat));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string fileName = DateTime.Now.ToString("HH-mm-ss", CultureInfo.InvariantCulture.DateTimeFormat) + fileExtension;
            return Path.Combine(dir, fileName);
        }
        /// <summary>
        /// Null is rejected here, so SaveToHddInternal can call the generator without checking.
        /// </summary>
        public void RegisterUsbFilePathGenerator(Func<string, string, string> usbFilePathGenerator)
        {
            Validator.CheckArgumentNotNull(usbFilePathGenerator, "usbFilePathGenerator");
            _usbFilePathGenerator = usbFilePathGenerator;
        }
        public void RegisterServerFilePathGenerator(Func<string, string, string> serverFilePathGenerator)
        {
            Validator.CheckArgumentNotNull(serverFilePathGenerator, "serverFilePathGenerator");
            _serverFilePathGenerator = serverFilePathGenerator;
        }
        #endregion
        #region StoreToHddInternal

        /// <summary>
        /// Needs the HDD and refuses ECG-style special replay visuals, 3D scans still in progress
        /// and VOCAL sessions that are not done, showing KeyNotAvailable.
        /// </summary>
        private bool CheckStoreAvailable()
        {
            if (!IsHDDAvailable()) { return false; }

            var ret = true;
            var visual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
            if (visual is ISpecialReplayVisual) { ret = false; }

            if (ret)
            {
                // Only tissue modes that are IThreeD are checked; VOCAL is checked only when 3D is
                // not in progress.
                var md = visual.Tissue as IThreeD;
                if (md != null)
                {
                    if (md.FourDState == ThreeDModeStates.InProgress3D)
                    {
                        ret = false;
                    }
                    else
                    {
                        var vocalMode = visual.Tissue as IVocal;
                        if (vocalMode != null && vocalMode.FourDState == ThreeDModeStates.Vocal && vocalMode.VocalStatus != VocalStatus.Done)
                        {
                            ret = false;
                        }
                    }
                }
            }

            if (!ret)
            {
                ShowStatus("KeyNotAvailable");
            }

            return ret;
        }
        /// <summary>
        /// True when the patient database and the image repository both have free space; when they
        /// share a path root, only the database path is checked.
        /// </summary>
        private bool IsHDDAvailable()
        {
            var hab = false;

            string databaseFilePath = Utility.GetPatientDbFilePath();
            string directory = ResourceManager.AppSettings("PathManager", "ImageRepository", @"d:\UltrasoundImages");
            if (!string.IsNullOrEmpty(databaseFilePath) && !string.IsNullOrEmpty(directory))
            {
                IDeviceManager mg = ServiceManager.Instance.GetService<IDeviceManager>();
                var db = new FileInfo(databaseFilePath);
                var dc = new FileInfo(directory);

                // For example, a database and a repository on the same drive root give one
                // IsDiskFull call, while different roots give two, and both must not be full.
                if (Path.GetPathRoot(db.FullName).Equals(Path.GetPathRoot(dc.FullName)))
                {
                    if (!mg.IsDiskFull(databaseFilePath))
                    {
                        hab = true;
                    }
                }
                else
                {
                    if (!mg.IsDiskFull(databaseFilePath) && !mg.IsDiskFull(directory))
                    {
                        hab = true;
                    }
                }
            }

            return hab;
        }

        /// <summary>
        /// Does the capture itself: it adjusts the states, snapshots the screen, creates the clip
        /// and its cache, sets up any external target, adds the clip to the list, starts the
        /// preview task and asks the clip to write its primary data. Errors are logged and shown,
        /// and IsTakingClipImage is cleared in every case.
        /// </summary>
        private void SaveToHddInternal(Dictionary<ReferenceAreaEnum, BaseState> visualStates, bool saveOnLocalMachine, ExtraCommand extraCommand)
        {
            try
            {
                var stopWatch = new CpuClock();
                // IsTakingClipImage is true from here until the finally block at the end.
                IsTakingClipImage = true;
                var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
                
                #region If PanoramaViewFunctionRunning..
                // During panorama acquisition or review, non-VRD types store only area A as a
                // single frame, and the other areas are dropped.
                if (IsPanoramaViewFunctionRunning())
                {
                    if (!(ImageTypes.CurrentType == VrdImageType.Instance))
                    {
                        visualStates.Clear();
                        visualStates[ReferenceAreaEnum.A] = VisualStates.FreezedSingle;
                    }
                    else
                    {
                        // A VRD panorama always stores area A as a cine, never as a single frame.
                        if (visualStates[ReferenceAreaEnum.A] == VisualStates.FreezedSingle)
                        {
                            visualStates[ReferenceAreaEnum.A] = VisualStates.FreezedCine;
                        }
                    }
                }
                #endregion

                #region Update MultiDisplayFormat
                else if ((int)scanImage.DisplayFormat > (int)ImageTypes.CurrentType.AllowedMaxDisplayFormat)
                {
                    // The current type allows fewer areas than the layout has, so the layout is
                    // cut to its maximum; the active area's state is saved first because the
                    // active area can change.
                    var newState = visualStates[scanImage.ActiveImageArea];
                    var oldCount = scanImage.DisplayFormat;
                    scanImage.UpdateMultiDisplayFormat(ImageTypes.CurrentType.AllowedMaxDisplayFormat,ReferenceAreaEnum.A,false,true);
                    // set thread sleep 500ms
                    IdleHelper.Wait(0.5);
                    var newCount = scanImage.DisplayFormat;
                    // Removes the last-enumerated entries until the count matches the new layout,
                    // so four states with a two-area layout lose their last two entries.
                    for (int i = visualStates.Count; i > ScanImage.AreaCount(newCount); i--)
                    {
                        visualStates.Remove(visualStates.Last().Key);
                    }
                    visualStates[scanImage.ActiveImageArea] = newState;
                }
                #endregion

                #region Get Only_Mode Area
                var keepFileOnlyTheAreaWhenOnlyMode = extraCommand.GetValue(StoreParameterEnum.IncludingPatientInfoOnSnapshot, false);
                // This relayout snapshot becomes both the preview source and the primary snapshot
                // bitmap; the flag whether to show patient info comes from
                // IncludingPatientInfoOnSnapshot.
                var selfTakeSnapshot = TakeSnapShot(SnapshotType.RelayoutScreen, keepFileOnlyTheAreaWhenOnlyMode, false);
                #endregion
                #region GetSnapShotAndRenAreaOrders
                var prevSourceClipImage = extraCommand.GetValue<ClipImageSource>(StoreParameterEnum.PrevSourceClipImage, null); //for generate the clipImage from prev idx
                // PrevSourceClipImage, when given, goes to the container creator so the new clip
                // can be built from an earlier one.
                var clipImage = CreateClipImageContainer(visualStates, saveOnLocalMachine, prevSourceClipImage);


                ClipImageCacheMaintainer cacheMaintainer = null;
                // Only clips with instant preview get a cache maintainer; the entry is added
                // before the clip joins the list so that removing it later disposes it.
                IInstantPreview previewable = clipImage as IInstantPreview;
                if (previewable != null)
                {
                    cacheMaintainer = new ClipImageCacheMaintainer(previewable, ClipImageSource.ThumbnailWidth, ClipImageSource.PreviewWidth);
                    _imageCaches.Add(clipImage, cacheMaintainer);
                }
                #endregion
                #region AuxiliaryStorage
                StoreDestinationEnum destinydestination;
                GetStoreDestination(extraCommand, out destinydestination);
                var fileNameInQueue = extraCommand.GetValue(StoreParameterEnum.FileNameInQueue, string.Empty);
                // A queued name exists only after ConditionCheck queued a USB or server target; it
                // sets up the external destination passed on to BeginCopyFiles.
                if (!string.IsNullOrEmpty(fileNameInQueue))
                {
                    string destinationDir = null;
                    if (destinydestination == StoreDestinationEnum.USB)
                    {
                        // For USB the generator receives the root of the queued name, so the
                        // default generator places the file in a date folder at the stick root,
                        // not under the queued name.
                        destinationDir = _usbFilePathGenerator(Path.GetPathRoot(fileNameInQueue), Path.GetExtension(fileNameInQueue));
                    }
                    else if (destinydestination == StoreDestinationEnum.FileServer)
                    {
                        // For a file server it receives the queued name's directory, which is the
                        // configured server path.
                        destinationDir = _serverFilePathGenerator(Path.GetDirectoryName(fileNameInQueue), Path.GetExtension(fileNameInQueue));
                    }


                    NativeImage snapshotFull = null;
                    // Still types take an extra full-size snapshot from the image template, which
                    // is written to the external target; other types leave it null, and the local
                    // file is copied instead.
                    if (ImageTypes.CurrentType.Id == IMAGE || ImageTypes.CurrentType.Id == BMPIMAGE || ImageTypes.CurrentType.Id == JPEGIMAGE)
                    {
                        snapshotFull = TakeSnapShot(SnapshotType.FullSizeRelayoutScreen, keepFileOnlyTheAreaWhenOnlyMode, false);
                    }
                    extraCommand.Commands.Add(new StoreCommand<ExternalStoreDesc>(StoreParameterEnum.ExternalStoreDesc, new ExternalStoreDesc(snapshotFull, destinationDir)));
                }

                // The clip's file path pattern must have a directory, which is created on demand;
                // with none the store ends with an error.
                var directory = Path.GetDirectoryName(clipImage.GetImageFilePathPattern());
                if (string.IsNullOrEmpty(directory))
                {
                    throw new InvalidOperationException("Invalid image store path.");
                }

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                #endregion

                #region Generate ScanType Dicom files on HDD
                if (saveOnLocalMachine)
                {
                    // Begin must come before the preview task starts, so OnImageStored's Wait has
                    // something to wait on; the clip is listed only when stored locally.
                    _sync.Begin(clipImage);
                    _clipImages.Add(clipImage);
       

                    var context = new PreviewStoreContext(clipImage, cacheMaintainer, selfTakeSnapshot);
                    // Preview and auxiliary files are written on the
                    // ClipboardService.PreviewStorage task manager, while the primary data below
                    // is written on this thread.
                    TaskManagerFactory.Instance.GetTaskManager("ClipboardService.PreviewStorage", ThreadPriority.Normal)
                                           .StartNewTaskProxy("StorePreviewImage", StorePreviewImage, null, context);
                }
                #endregion

                #region StoreCommand...
                var storeActive = new StoreCommand<int>(StoreParameterEnum.TransferActive, clipImage.ActiveArea);
                var storeClipImageSource = new StoreCommand<ClipImageSource>(StoreParameterEnum.ClipImage, clipImage);
                // The snapshot is passed as getter delegates so the clip's storage reads the
                // bitmap and the relayout viewport only when it needs them.
                var storePrimarySnapshots = new StoreCommand<Func<BitmapSource>[]>(StoreParameterEnum.PrimarySnapshotBitmaps,
                                                                           new Func<BitmapSource>[] { selfTakeSnapshot.GetBitmap });
                var storePrimaryShouldFreeze = new StoreCommand<bool>(StoreParameterEnum.PrimarySnapshotShouldFreeze, true);
                var storeRelayoutImgVPGetFun = new StoreCommand<Func<IRelayoutImageViewPort>>(StoreParameterEnum.RelayoutImgVPGetFun, selfTakeSnapshot.GetRelayoutImageViewPort);
               

                extraCommand.Commands.Add(storeActive);
                extraCommand.Commands.Add(storeClipImageSource);
                extraCommand.Commands.Add(storePrimarySnapshots);
                extraCommand.Commands.Add(storePrimaryShouldFreeze);
                extraCommand.Commands.Add(storeRelayoutImgVPGetFun);



                // Hands the scan image, the final states and all added commands to the clip; the
                // storages raise Stored later, which drives OnImageStored.
                clipImage.StorePrimaryImageData(scanImage, visualStates, extraCommand);

                if (ResourceManager.GetValue<bool>("DebugLog", "StoreImage.Performance", false))
                {
                    Logger.ForceWriteLine("SaveToHdd {0} ms", stopWatch.TotalMilliSeconds);
                }
                #endregion
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Failed to store image, details:{0}.", e);
                ShowStatus("StoreImageFailedStatusText");
            }
            finally
            {
                IsTakingClipImage = false;
            }
        }

        /// <summary>
        /// Posted to the main dispatcher once the cache bitmaps exist, marking the clip's snapshot
        /// as ready.
        /// </summary>
        internal static void OnClipImageSnapshotReady(ClipImageSource image)
        {
            image.State = ClipImageState.Success;
        }
        /// <summary>
        /// Stores the preview and the auxiliary files.
        /// The method is called in another thread.
        /// </summary>
        /// <param name="proxy">The task proxy carrying the store context.</param>
        private void StorePreviewImage(TaskProxy proxy)
        {
            // The task Tag is the PreviewStoreContext built in SaveToHddInternal.
            var context = (PreviewStoreContext)proxy.Tag;

            try
            {
                var stopWatch = new CpuClock();
                var bitmap = context.NativeImage.GetBitmap();
                if (context.Cache != null)
                {
                    // Cache bitmaps are built and frozen on this thread, and only the state change
                    // is posted back to the UI thread.
                    context.Cache.InitializeCache(bitmap);
                    ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                            new Action<ClipImageSource>(OnClipImageSnapshotReady), context.ClipImage);
                }

                ImageFileOperator.StorePreviewAndAuxiliariesToFiles(context.ClipImage, bitmap, true);

                Logger.WriteLineInfo("ImageStorage, End of saving preview and adorners, {0} ms.",
                                     stopWatch.TotalMilliSeconds);
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Failed to save preview and adorner files. Error:{0}.", e);
            }
            finally
            {
                // End runs even when writing fails, so OnImageStored never waits past this task on
                // this clip.
                _sync.End(context.ClipImage);
            }
        }
        /// <summary>
        /// Links each clip's preview task to OnImageStored: Begin when the clip is created, End
        /// when the preview task finishes, and Wait before file sizes are totalled.
        /// </summary>
        private readonly AuxiliaryStorageSync _sync;
        /// <summary>
        /// Shared final step of every store: it checks availability and that an active probe
        /// exists, lets StoringClipImage cancel, and then captures.
        /// </summary>
        private void StoreToHdd(Dictionary<ReferenceAreaEnum, BaseState> visualStates, bool saveOnLocalMachine = true, ExtraCommand extraCommand = null)
        {
            if (!CheckStoreAvailable()) { return; }
            Logger.WriteLineVerbose("Save image to HDD");
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager.ActiveVisualProbe == null)
            {
                ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("Warning", "ProbDoesNotExist", MessageBoxButtonEnum.Ok);
                return;
            }
            var ca = new CancelEventArgs();
            OnStoringClipImage(ca);
            if(ca.Cancel)
            {
                return; 
            }
            SaveToHddInternal(visualStates, saveOnLocalMachine, extraCommand);
        }
        #endregion

        private void OnClipImageCaptured(ClipImgEventArgs e)
        {
            EventHandler<ClipImgEventArgs> handler = ClipImageCaptured;
            if (handler != null) handler(this, e);
        }

        private void OnImageFilesCreated(ImageFilesCreatedEventArgs e)
        {
            EventHandler<ImageFilesCreatedEventArgs> handler = ImageFilesCreated;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Lets other components raise ImageFilesCreated with their own arguments.
        /// </summary>
        public void TransferVisualDataFile(ImageFilesCreatedEventArgs e)
        {
            OnImageFilesCreated(e);
        }

        #region clipboard collection changed events
        public void ResetClipImageCollection()
        {
            _clipImages.Clear();
        }

        /// <summary>
        /// The input is copied with ToList first, so passing ClipImages or a view of it does not
        /// break the loop while items are removed.
        /// </summary>
        public void RemoveImages(IEnumerable<ClipImageSource> images)
        {
            using (_clipImages.LockOnCollectionChanged())
            {
                foreach (var i in images.ToList())
                {
                    _clipImages.Remove(i);
                }
            }
        }

        public void AddClipImages(IEnumerable<ClipImageSource> clipImages)
        {
            _clipImages.AddRange(clipImages);
        }
        #endregion

        #region ImageProvider
        #region Test打印控制

        /// <summary>
        /// Registers the image provider element.
        /// </summary>
        /// <param name="printTemplate">The Template for Printing.</param>
        /// <param name="imgTemplate">The Template for Image.</param>
        /// <param name="imageCanvas">The image canvas.</param>
        public void RegisterImageProviderElement(IScanImageContainer printTemplate, IScanImageContainer imgTemplate, FrameworkElement imageCanvas, IWorkSheetOBMirrorContainer workSheetOBGraphMirrorElement)
        {
            // Must be called before TakeSnapShot: all three elements are needed by the snapshot
            // paths, while the mirror container may be null, which makes mirror snapshots return
            // null.
            if (printTemplate == null) throw new ArgumentNullException("printTemplate");
            if (imgTemplate == null) throw new ArgumentNullException("imgTemplate");
            if (imageCanvas == null) throw new ArgumentNullException("imageCanvas");

            _printTemplate = printTemplate;
            _imgTemplate = imgTemplate;
            _imageCanvas = imageCanvas;
            // The render bitmap is built once now and rebuilt on each resize, so it always has the
            // canvas size.
            _imageCanvas.SizeChanged += ImageCanvasOnSizeChanged;
            ImageCanvasOnSizeChanged(null, null);
            _workSheetObMirrorContainer = workSheetOBGraphMirrorElement;
        }

        /// <summary>
        /// Builds a 96 DPI Pbgra32 bitmap the size of the canvas, truncating fractional sizes;
        /// ScanImage snapshots render into it.
        /// </summary>
        private void ImageCanvasOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _imageRenderBitmap = new RenderTargetBitmap((int)_imageCanvas.ActualWidth, (int)_imageCanvas.ActualHeight, 96.0, 96.0, PixelFormats.Pbgra32);
        }

        #endregion

        /// <summary>
        /// Creates the clip image container.
        /// </summary>
        /// <param name="visualStates">The visual states.</param>
        /// <param name="saveOnLocal"></param>
        /// <param name="sourceClipImage"></param>
        /// <returns></returns>
        private ClipImageSource CreateClipImageContainer(Dictionary<ReferenceAreaEnum, BaseState> visualStates, bool saveOnLocal = true, ClipImageSource sourceClipImage = null)
        {
            // Builds a new clip for the current image type, deciding cine, active area, layout and
            // initial stored flags; CanReplay stays false until OnImageStored.
            var service = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = service.ScanImage;
            var clipImage = _clipImageContainerCreator.Invoke(saveOnLocal, sourceClipImage);

            clipImage.ImageType = ImageTypes.CurrentType.Id;
            // Cine when any state is not FreezedSingle and the type allows cine, and always for
            // AVI; all-frozen visuals in a PNG store give a still clip.
            var isCine = visualStates.Any(x => x.Value != VisualStates.FreezedSingle) && ImageTypes.CurrentType.AllowStoreCine;
            if (ImageTypes.CurrentType.Id == AVI)
            {
                isCine = true;
            }

        #region Check Clip Cine.
            var activeVisual = scanImage.ActiveVisual;
            if (activeVisual != null && 
                (ImageTypes.CurrentType.Id == AVI || ImageTypes.CurrentType.Id == DICOM))
            {
                var threeDMode = activeVisual.ActiveMode as IThreeD;
                if (threeDMode != null)
                {
                    // For AVI or DICOM in 3D past pre-3D, the STIC cine save option can turn the
                    // clip into a cine but never back into a still.
                    if (!threeDMode.InPre3D)
                    {
                        var param = activeVisual.ActiveMode.Parameters.GetItem<Parameters.BoolParameter>(RecordParams.STIC_CineSaveOption_B_14030);
                        if (param != null)
                        {
                            isCine = isCine || param.Value;
                        }
                    }
                }
            }
        #endregion
            clipImage.IsCine = isCine;
            clipImage.ActiveArea = (int) scanImage.ActiveImageArea;

        #region Check Can Layout Image.
            var bool_ColorM = false;
            if (activeVisual != null)
            {
                if (activeVisual.Flow != null)
                {
                    bool_ColorM = activeVisual.Flow.GetParameterValue(RecordParams.COLOR_M_B_3038, false);
                }
            }
            var bool_Pdi = false;
            if (activeVisual != null)
            {
                bool_Pdi = activeVisual.Tissue.GetParameterValue(RecordParams.PDI_B_40148, false);
            }

            var bool_VecPdi = false;
            if (activeVisual != null && activeVisual.Tissue is ICBI)
            {
                bool_VecPdi = activeVisual.Tissue.GetParameterValue(RecordParams.VecPDI_B_52004, false);
            }


            //force activeArea to none
            if (activeVisual != null && (ImageTypes.CurrentType != VrdImageType.Instance && scanImage.DisplayFormat != MultiDisplayFormatEnum.Single || bool_ColorM || bool_Pdi || bool_VecPdi || activeVisual.ActiveMode is IThreeD))
            {
                // ActiveArea -1 marks captures without one replayable active area: non-VRD
                // multi-image layouts, Color M, PDI, vector PDI or any 3D mode;
                // DisplayClipImageImpl replays these with live update.
                clipImage.ActiveArea = -1;
            }
        #endregion
            clipImage.MultiDisplayFormat = (int)scanImage.DisplayFormat;
            clipImage.CanReplay = false;
            // VRD clips count as stored at once; other types wait for OnImageStored.
            clipImage.Stored = ImageTypes.CurrentType == VrdImageType.Instance;
            return clipImage;
        }
        #endregion
        /// <summary>
        /// Mannipulates the cineloop image display state.
        /// </summary>
        public void ManipulateCineloopImage()
        {
            OnStartManipulateCineloopImage();
        }
        /// <summary>
        /// Cancels all.
        /// </summary>
        public void CancelAll()
        {
            // Returns the scan image to live; Clear uses the same call.
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            scanImage.ResetToLive();
        }

        /// <summary>
        /// Takes the snap shot.
        /// </summary>
        /// <returns></returns>
        public NativeImage TakeSnapShot(SnapshotType snapshotType, bool keepPatientInfo, bool freeze)
        {
            // Renders a snapshot of the requested kind into a NativeImage with its relayout
            // viewport, if any. Failures are logged and rethrown, and a kind not in the switch
            // leaves a null bitmap.
            try
            {
                BitmapSource bitmapSource = null;
                IRelayoutImageViewPort relayoutImageViewPort = null;
                switch (snapshotType)
                {
                    case SnapshotType.ScanImage:
                        // For still types the canvas is rendered directly into the shared render
                        // bitmap; other types relayout the print template in the hidden window.
                        if (ImageTypes.CurrentType.Id == IMAGE || ImageTypes.CurrentType.Id == JPEGIMAGE || ImageTypes.CurrentType.Id == BMPIMAGE)
                        {
                            _imageRenderBitmap.Render(_imageCanvas);
                            bitmapSource = _imageRenderBitmap;
                        }
                        else
                        {
                            _printTemplate.AllowsShowPatientPrivacy = keepPatientInfo;
                            bitmapSource = SnapshotRenderHelper.GenerateBmpFromTemplate(_printWindow, _printTemplate, out relayoutImageViewPort, false);
                        }
                        break;
                    case SnapshotType.RelayoutScreen:
                        _printTemplate.AllowsShowPatientPrivacy = keepPatientInfo;
                        // DICOM passes true as the last argument to the template render, while
                        // every other call here passes false.
                        bitmapSource = SnapshotRenderHelper.GenerateBmpFromTemplate(_printWindow, _printTemplate, out relayoutImageViewPort, ImageTypes.CurrentType.Id == DICOM);
                        break;
                    case SnapshotType.FullSizeRelayoutScreen:
                        #region top name
                        // A size-free template is first resized to the scan image size, so the
                        // full-size snapshot matches the image pixel size.
                        if (_imgTemplate.SizeFreeTemplate)
                        {
                            IntSize size = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.Size;
                            _imgTemplate.UpdateTemplateSize(size);
                        }
                        #endregion
                        _imgTemplate.AllowsShowPatientPrivacy = keepPatientInfo;
                        bitmapSource = SnapshotRenderHelper.GenerateBmpFromTemplate(_printWindow, _imgTemplate, out relayoutImageViewPort, false);
                        break;
                    case SnapshotType.OBGraph:
                    case SnapshotType.WorkSheet:
                        bitmapSource = GenerateBmpFromMirror(snapshotType);
                        break;
                }
                var image = new NativeImage(bitmapSource, freeze, relayoutImageViewPort);
                return image;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("ClipboardServiceImpl.TakeSnapshot failed. {0}", e);
                throw;
            }
        }
        #region GenerateBmpFromMirror:OBGraph WorkSheet
        /// <summary>
        /// Renders the OB graph or work sheet mirror at its size and 96 DPI and freezes it; it
        /// returns null without a container, or if the element is missing or not visible.
        /// </summary>
        private BitmapSource GenerateBmpFromMirror( SnapshotType snapshotType)
        {
            if (_workSheetObMirrorContainer != null)
            {
                FrameworkElement renderImage = null;
                if (snapshotType == SnapshotType.OBGraph)
                {
                    renderImage = _workSheetObMirrorContainer.OBGraph;
                }
                else if (snapshotType == SnapshotType.WorkSheet)
                {
                    renderImage = _workSheetObMirrorContainer.WorkSheet;
                }
                if (renderImage != null && renderImage.IsVisible)
                {
                    RenderTargetBitmap imageRenderBitmap = new RenderTargetBitmap(
                        (int)renderImage.ActualWidth,
                        (int)renderImage.ActualHeight,
                        96.0,
                        96.0,
                        PixelFormats.Pbgra32);
                    imageRenderBitmap.Render(renderImage);
                    imageRenderBitmap.Freeze();
                    return imageRenderBitmap;
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Lists the adorners of a displayed clip: special replay visuals are read from their
        /// adorner file at every tree level, and others come from the areas of the active replay
        /// visual.
        /// </summary>
        public List<IAdorner> GetDisplayedImageAdorner(IReplayVisual replayVisual)
        {
            List<IAdorner> adorners = new List<IAdorner>();
            if (replayVisual is ISpecialReplayVisual)
            {
                var adornerTree = ClipImageFileOperator.LoadAdorners(replayVisual.ImageFilePath);
                if(adornerTree != null)
                {
                    if (adornerTree.ScanImageAdornerTreeNode.Adorners.Count > 0)
                        adorners.AddRange(adornerTree.ScanImageAdornerTreeNode.Adorners);
                    foreach (var visualAdornerTreeNode in adornerTree.ScanImageAdornerTreeNode.VisualAdornerTreeNodes.Values)
                    {
                        adorners.AddRange(visualAdornerTreeNode.Adorners);
                        foreach (var visualAreaAdornerTreeNode in visualAdornerTreeNode.VisualAreaAdornerTreeNodes.Values)
                        {
                            adorners.AddRange(visualAreaAdornerTreeNode.Adorners);
                        }
                    }
                }
            }
            else
            {
                // If the active visual is not a replay visual, the list comes back empty.
                var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                if (probeManager != null && probeManager.ScanImage.ActiveVisual is IReplayVisual)
                {
                    foreach (var area in probeManager.ScanImage.ActiveVisual.VisualAreas)
                    {
                        adorners.AddRange(area.Adorners);
                    }
                }
            }
            return adorners;
        }

        public void RegistClickOnClipboardActionFunc(Func<DependencyObject, bool> clickOnClipboard)
        {
            _clickOnClipboard = clickOnClipboard;

        }

        /// <summary>
        /// Asks the registered function whether the element belongs to the clipboard.
        /// </summary>
        public bool IsClickOnClipboard(DependencyObject child)
        {
            if (_clickOnClipboard!=null)
                return _clickOnClipboard(child);
            return false;
        }
    }
}
