using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Utilities;
using System.ComponentModel;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.DataManager.Infrastructure.Interfaces;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 副扫接口
    /// </summary>
    public interface IScanImage : IDisposable
    {
        #region Events

        /// <summary>
        /// Occurs when [initializing].
        /// </summary>
        event EventHandler Initializing;

        /// <summary>
        /// Raised when the active area changes, so the one ActiveVisual is taken from may change
        /// with it.
        /// </summary>
        event EventHandler ActiveImageAreaChanged;
        /// <summary>
        /// Reports which reference areas gained or lost content; RaiseScanImageContentChanged
        /// raises it with the removed and added lists.
        /// </summary>
        event EventHandler<CollectionChangedArgs<ReferenceAreaEnum>> ImageAreaContentChanged;

        /// <summary>
        /// Occurs when [current visual active changed].
        /// </summary>
        event EventHandler ActiveVisualActiveModeChanged;
        /// <summary>
        /// Occurs when [current visual changed].
        /// </summary>
        event EventHandler ActiveVisualChanged;
        /// <summary>
        /// These events follow the active visual only, and a listener must look up ActiveVisual
        /// again after ActiveVisualChanged.
        /// </summary>
        event EventHandler ActiveVisualStateChanged;
        event EventHandler<CollectionChangedArgs<IMode>> ActiveVisualWorkingModesChanged;
        event EventHandler ActiveVisualDisplayModeChanged;
        event EventHandler ActiveVisualProbeApplicationChanged;
        /// <summary>
        /// Occurs when [display format changing].
        /// </summary>
        event CancelEventHandler DisplayFormatChanging;
        /// <summary>
        /// Raised before a display format change is applied; DisplayFormatChanging is the
        /// cancellable one and DisplayFormatChanged comes after it.
        /// </summary>
        event EventHandler PreDisplayFormatChange;
        /// <summary>
        /// Occurs when [display format changed].
        /// </summary>
        event EventHandler DisplayFormatChanged;
        /// <summary>
        /// Reports adornees added to or removed from Adorners, which is a notifying list.
        /// </summary>
        event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;
        event EventHandler SizeChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// True while adorners are being moved.
        /// </summary>
        bool MovingAdorners { get; }
        /// <summary>
        /// Guard that groups changes to the image content into one transaction.
        /// </summary>
        IScanImageContentGuard ContentGuard { get; }
        ILayoutSchema LayoutSchema { get; }

        /// <summary>
        /// Settable, so a caller can switch which reference area is active.
        /// </summary>
        ReferenceAreaEnum ActiveImageArea { get; set; }
        IVisual ActiveVisual { get; }
        /// <summary>
        /// Read only; it changes through UpdateMultiDisplayFormat or ReplayClipImages.
        /// </summary>
        MultiDisplayFormatEnum DisplayFormat { get; }
        NotificationList<IAdorner> Adorners { get; }
        bool AllVisualMoving { get; }
        ILiveVisual LiveVisual { get; }

        /// <summary>
        /// Pixel size of the scan image; SizeChanged is raised when it changes.
        /// </summary>
        Int32Size Size { get; set; }
        /// <summary>
        /// Head of a chain of getters for special replay visuals.
        /// </summary>
        ISpecialReplayVisualGetter SpecialReplayVisualGetter { get; }

        #endregion Properties

        #region Public Methods

        void Initialize();

        /// <summary>
        /// Resets to live.
        /// </summary>
        void ResetToLive();

        /// <summary>
        /// Visuals keyed by reference area; it is a notifying dictionary, so readers can watch for
        /// entries being added or removed.
        /// </summary>
        NotificationDictionary<ReferenceAreaEnum, IVisual> CurrentVisuals { get; }
        IProcessManager CreateProcessManager();

        /// <summary>
        /// Replays the clip images.
        /// </summary>
        /// <param name="exam">The exam.</param>
        /// <param name="imageId">The image id.</param>
        /// <param name="replayFiles">The replay files.</param>
        /// <param name="replayDisplayFormat">The replay display format.</param>
        /// <param name="replayActiveImageAera">The replay active image area.</param>
        /// <param name="forceChangeDisplayFormat">if set to <c>true</c> [force change display format].</param>
        /// <returns></returns>
        ReferenceAreaEnum ReplayClipImages(IExamInfo exam, String imageId, IEnumerable<ReplayFileInfo> replayFiles, MultiDisplayFormatEnum replayDisplayFormat, ReferenceAreaEnum replayActiveImageAera, bool forceChangeDisplayFormat = false);

        /// <summary>
        /// Updates the multi display format.
        /// </summary>
        /// <param name="displayFormat">The display format.</param>
        /// <param name="activeArea">The active area.</param>
        /// <param name="launchedByEndUser">if set to <c>true</c> [launched by end user].</param>
        void UpdateMultiDisplayFormat(MultiDisplayFormatEnum displayFormat, ReferenceAreaEnum activeArea = ReferenceAreaEnum.A, bool launchedByEndUser = false, bool needCopy = true);

        /// <summary>
        /// Creates a new replay visual; the caller owns what it returns.
        /// </summary>
        IReplayVisual CreateReplayVisual();

        /// <summary>
        /// Called when [visual active changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        [Obsolete]
        void OnVisualActiveChanged(object sender, EventArgs e);
        /// <summary>
        /// The removed list and the added list are passed on to ImageAreaContentChanged.
        /// </summary>
        void RaiseScanImageContentChanged(IList<ReferenceAreaEnum> removed, IList<ReferenceAreaEnum> added);

        void UpdateExamInfo(IExamInfo exam);

        /// <summary>
        /// True when the images being replayed belong to more than one patient.
        /// </summary>
        bool AreReplayImagesFromMultiPatients();

        #endregion Public Methods
    }

    /// <summary>
    /// A host element that shows the scan image.
    /// </summary>
    public interface IScanImageContainer
    {
         bool Active { get; set; }
        /// <summary>
        /// WPF element that holds the image inside the container.
        /// </summary>
        System.Windows.FrameworkElement ImageHolder { get; }

        void UpdateTemplateSize(Int32Size scanImageSize);
        /// <summary>
        /// True when the template does not depend on the size of the scan image.
        /// </summary>
        bool SizeFreeTemplate { get; }
        bool AllowsShowPatientPrivacy { get; set; }
        /// <summary>
        /// Bitmap that the container renders into, kept for capture.
        /// </summary>
        System.Windows.Media.Imaging.RenderTargetBitmap RenderTargetImage { get; }
        IRelayoutImageViewPort GetViewPort();
    }

    /// <summary>
    /// A link in a chain of getters: RegisterGetter adds a getter and SubGetter gives the next one.
    /// </summary>
    public interface ISpecialReplayVisualGetter
    {
        ISpecialReplayVisual GetReplayVisual();
        ISpecialReplayVisualGetter SubGetter { get; }
        void RegisterGetter(ISpecialReplayVisualGetter getter);
    }
}
