using System;
using Alsaren.DataManager.Data;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    public interface IImageStorage
    {
        /// <summary>
        /// Raised after an image has been stored.
        /// </summary>
        event EventHandler<StoredEventArgs> Stored;

        /// <summary>
        ///     Gets value indicating whether any image is saving.
        /// </summary>
        bool IsCreatingFile { get; }

        /// <summary>
        /// Time position used when an image is stored.
        /// </summary>
        double StoreTimeLine { get; set; }

        /// <summary>
        /// Source from which the snapshot is taken.
        /// </summary>
        ISnapshotSource CaptureSource { get; set; }

        /// <summary>
        /// copy current image into user specificed file path
        /// </summary>
        /// <param name="visual">the visual tobe snapshot</param>
        /// <param name="filePath">image's target file path</param>
        /// <param name="visualState">current UiStaus; used to create taget visual</param>
        /// <param name="configuration">configuration of store funciton</param>
        /// <param name="extraCommand">command async/sync storation</param>
        void StoreImage(IVisual visual,
                        string filePath,
                        BaseState visualState,
                        IStoreConfiguration configuration,
                        ExtraCommand extraCommand);

        /// <summary>
        /// The image transaction stays open until the returned object is disposed, so it belongs in
        /// a using block.
        /// </summary>
        IDisposable CreateStoreImageTranscation(IVisual visual, BaseState visualState);
    }

}
