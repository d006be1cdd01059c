using System;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// Stands in for the acquisition engine's raw-data (VRD) storage, which is not in these
    /// sources: it stores the image the capture source shows for the visual at the target path
    /// and raises Stored, with the exception when storing failed. The start registers it for
    /// the image types it serves (ImageStorageFactory.RegisterImageStorage) and sets
    /// CaptureSource.
    /// </summary>
    public class SnapshotImageStorage : IImageStorage
    {
        public event EventHandler<StoredEventArgs> Stored;

        public bool IsCreatingFile { get; private set; }

        public double StoreTimeLine { get; set; }

        public ISnapshotSource CaptureSource { get; set; }

        public void StoreImage(IVisual visual, string filePath, BaseState visualState,
            IStoreConfiguration configuration, ExtraCommand extraCommand)
        {
            Exception exception = null;
            IsCreatingFile = true;
            try
            {
                CaptureSource.TakeSnapshot().SaveBitmapToFile(filePath);
            }
            catch (Exception ex)
            {
                exception = ex;
                Logger.WriteLineError("Failed to store image {0}. ex:{1}", filePath, ex);
            }
            finally
            {
                IsCreatingFile = false;
            }

            var handler = Stored;
            if (handler != null)
            {
                handler(this, new StoredEventArgs(filePath, visual.AreaIndicator, ImageTypes.CurrentType.Id, configuration, exception)
                {
                    ExtraCommand = extraCommand
                });
            }
        }

        public IDisposable CreateStoreImageTranscation(IVisual visual, BaseState visualState)
        {
            return CaptureSource.StartCaptureSession();
        }
    }
}
