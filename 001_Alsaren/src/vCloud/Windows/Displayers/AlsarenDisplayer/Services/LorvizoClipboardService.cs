/*
 * Acts as the displayer's IClipboardService. The constructor creates the ClipImageFileOperator
 * that ImageFileOperator exposes, and GetClipImage answers null for every visual. The rest of the
 * state is published through properties that only this class can set, and through a set of events.
 * Each event has a protected virtual raiser, so a derived class can change how an event is raised
 * or add work around it. The two CancelEventHandler events pass a CancelEventArgs whose Cancel
 * flag subscribers may set, and the code that raised the event reads that flag afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    public class LorvizoClipboardService : IClipboardService
    {
        /// <summary>
        /// Only ImageFileOperator receives a value here. ClipImages, ImagesInUsbQueue and
        /// ImagesInServerQueue keep their default of null, and both flags stay false, so anyone
        /// reading these properties must allow for null.
        /// </summary>
        public LorvizoClipboardService()
        {
            ImageFileOperator = new ClipImageFileOperator();
        }

        #region IClipboardService Members

        public void StoreAvi(StoreDestinationEnum destination, ExtraCommand extraCommand = null)
        {
            throw new NotImplementedException();
        }

        public void StoreImage(StoreDestinationEnum destination, ExtraCommand extraCommand = null)
        {
            throw new NotImplementedException();
        }

        public void StoreVrd(StoreDestinationEnum destination, ExtraCommand extraCommand = null)
        {
            throw new NotImplementedException();
        }

        public void StoreDicom(StoreDestinationEnum destination, ExtraCommand extraCommand = null)
        {
            throw new NotImplementedException();
        }

        public void DisplayClipImage(ClipImageSource needDisplayImage)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns null whatever visual is passed, including a null one, so a caller always gets no
        /// ClipImageSource back from this service.
        /// </summary>
        public ClipImageSource GetClipImage(IVisual visual)
        {
            return null;
        }

        public void Clear()
        {
            throw new NotImplementedException();
        }

        public void ResetClipImageCollection()
        {
            throw new NotImplementedException();
        }

        public void AddClipImages(IEnumerable<ClipImageSource> images)
        {
            throw new NotImplementedException();
        }

        public void RegisterImageProviderElement(IScanImageContainer printTemplate, IScanImageContainer imgTemplate, FrameworkElement imageCanvas, IWorkSheetOBMirrorContainer workSheetOBGraphMirrorElement)
        {
            throw new NotImplementedException();
        }

        public void RemoveImages(IEnumerable<ClipImageSource> images)
        {
            throw new NotImplementedException();
        }

        public event EventHandler StartManipulateCineloopImage;

        /// <summary>
        /// The event is copied into a local before the null test. If a subscriber detaches on
        /// another thread between the test and the call, the local still holds the old delegate, so
        /// the invocation cannot hit a NullReferenceException. The raisers below repeat this
        /// pattern.
        /// </summary>
        protected virtual void OnStartManipulateCineloopImage()
        {
            EventHandler handler = StartManipulateCineloopImage;
            if (handler != null) { handler.Invoke(this, EventArgs.Empty); }
        }

        public void ManipulateCineloopImage()
        {
            throw new NotImplementedException();
        }

        public void RegisterClipImageContainerCreator(Func<bool, ClipImageSource, ClipImageSource> clipImageContainerCreator)
        {
            throw new NotImplementedException();
        }

        public void RegisterClipImageContainerCreator(Func<ClipImageSource> clipImageContainerCreator)
        {
            throw new NotImplementedException();
        }

        public void RegisterUsbFilePathGenerator(Func<string, string, string> usbFilePathGenerator)
        {
            throw new NotImplementedException();
        }

        public void RegisterServerFilePathGenerator(Func<string, string, string> serverFilePathGenerator)
        {
            throw new NotImplementedException();
        }

        public NativeImage TakeSnapShot(SnapshotType snapshotType, bool keepPatientInfo, bool freeze)
        {
            throw new NotImplementedException();
        }

        public BitmapSource TakeSnapShot(SnapshotType snapshotType, bool keepPatientInfo)
        {
            throw new NotImplementedException();
        }

        public List<IAdorner> GetDisplayedImageAdorner(IReplayVisual replayVisual)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 一些业务功能可能需要点击目标转移到剪贴板支持的控件上才触发，所以需要一个委托来指判断是否点击到了剪贴板支持的控件上
        /// </summary>
        /// <param name="clickOnClipboard"></param>
        public void RegistClickOnClipboardActionFunc(Func<DependencyObject, bool> clickOnClipboard)
        {
            throw new NotImplementedException();
        }

        public bool IsClickOnClipboard(DependencyObject child)
        {
            throw new NotImplementedException();
        }

        public void TransferVisualDataFile(ImageFilesCreatedEventArgs args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Has a private setter and is never assigned in this class, so it reads as null.
        /// </summary>
        public IReadableList<ClipImageSource> ClipImages { get; private set; }

        public IList<SingleImage> ImagesInUsbQueue { get; private set; }

        public IList<SingleImage> ImagesInServerQueue { get; private set; }

        /// <summary>
        /// Assigned once in the constructor and read-only from outside, so every consumer of this
        /// service instance shares one ClipImageFileOperator.
        /// </summary>
        public ClipImageFileOperator ImageFileOperator { get; private set; }

        public bool IsTakingClipImage { get; private set; }

        public bool IsDisplayingClipImage { get; private set; }
        #endregion

        #region IClipboardService Events

        /// <summary>
        /// Subscribers receive the CollectionChangedArgs passed to OnClipImagesCollectionChanged
        /// unchanged, with this service as sender.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<ClipImageSource>> ClipImagesCollectionChanged;

        protected virtual void OnClipImagesCollectionChanged(CollectionChangedArgs<ClipImageSource> e)
        {
            EventHandler<CollectionChangedArgs<ClipImageSource>> handler = ClipImagesCollectionChanged;
            if (handler != null) { handler.Invoke(this, e); }
        }

        public event EventHandler<ClipImageStartDisplayEventArgs> ClipImageStartDisplay;

        protected virtual void OnClipImageStartDisplay(ClipImageStartDisplayEventArgs e)
        {
            EventHandler<ClipImageStartDisplayEventArgs> handler = ClipImageStartDisplay;
            if (handler != null) { handler.Invoke(this, e); }
        }

        public event EventHandler<ClipImageDisplayedEventArgs> ClipImageDisplayed;

        protected virtual void OnClipImageDisplayed(ClipImageDisplayedEventArgs e)
        {
            EventHandler<ClipImageDisplayedEventArgs> handler = ClipImageDisplayed;
            if (handler != null) { handler.Invoke(this, e); }
        }

        public event EventHandler<ClipImgEventArgs> ClipImageCaptured;

        protected virtual void OnClipImageCaptured(ClipImgEventArgs e)
        {
            EventHandler<ClipImgEventArgs> handler = ClipImageCaptured;
            if (handler != null) { handler.Invoke(this, e); }
        }

        public event EventHandler<ImageFilesCreatedEventArgs> ImageFilesCreated;

        protected virtual void OnImageFilesCreated(ImageFilesCreatedEventArgs e)
        {
            EventHandler<ImageFilesCreatedEventArgs> handler = ImageFilesCreated;
            if (handler != null) { handler.Invoke(this, e); }
        }

        /// <summary>
        /// Raised through OnPreStoreClipImage, which is declared further down after the
        /// queue-changed raisers.
        /// </summary>
        public event CancelEventHandler PreStoreClipImage;


        public event CancelEventHandler StoringClipImage;

        /// <summary>
        /// Every handler receives the same CancelEventArgs instance. A later handler therefore
        /// sees, and can reset, a Cancel that an earlier handler set; only the final value reaches
        /// the caller once this method returns.
        /// </summary>
        protected virtual void OnStoringClipImage(CancelEventArgs e)
        {
            CancelEventHandler handler = StoringClipImage;
            if (handler != null) { handler.Invoke(this, e); }
        }

        /// <summary>
        /// Carries EventArgs.Empty, so a subscriber learns nothing about the change itself and has
        /// to re-read ImagesInUsbQueue.
        /// </summary>
        public event EventHandler ImagesInUsbQueueChanged;

        protected virtual void OnImagesInUsbQueueChanged()
        {
            EventHandler handler = ImagesInUsbQueueChanged;
            if (handler != null) { handler.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Like the USB queue event, this carries no data; subscribers re-read ImagesInServerQueue.
        /// </summary>
        public event EventHandler ImagesInServerQueueChanged;

        protected virtual void OnImagesInServerQueueChanged()
        {
            EventHandler handler = ImagesInServerQueueChanged;
            if (handler != null) { handler.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Handlers may set e.Cancel, and the caller decides what to do with the flag after the
        /// call.
        /// </summary>
        protected virtual void OnPreStoreClipImage(CancelEventArgs e)
        {
            CancelEventHandler handler = PreStoreClipImage;
            if (handler != null) { handler.Invoke(this, e); }
        }
        public event EventHandler<ClipImgEventArgs> ClipImgCheckInvalid;

        protected virtual void OnClipImgCheckInvalid(ClipImgEventArgs e)
        {
            // The null-conditional call reads ClipImgCheckInvalid only once, which protects
            // against a concurrent unsubscribe just as the local copy in the other raisers does.
            ClipImgCheckInvalid?.Invoke(this, e);
        }
        #endregion
    }
}
