using System;
using System.Collections.Generic;
using System.ComponentModel;
using Alsaren.DataManager.Infrastructure.Interfaces;
using Alsaren.Enums;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Render;
using System.Windows.Threading;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Root of the image area: visuals by area, layout, adorners and replay. It is IDisposable, so
    /// its owner must dispose it.
    /// </summary>
    public interface IScanImage : IDisposable
    {
        #region Events
        /// <summary>
        /// Raised when Initialize begins.
        /// </summary>
        event EventHandler Initializing;

        /// <summary>
        /// 活动区域改变引发
        /// </summary>
        event EventHandler ActiveImageAreaChanged;

        /// <summary>
        /// 当ScanImage图像区域有增加或减少被引发
        /// </summary>
        event EventHandler<Infrastructure.Collections.CollectionChangedArgs<ReferenceAreaEnum>> ImageAreaContentChanged;

        /// <summary>
        /// ActiveVisual 的 ActiveMode改变的时候引发
        /// </summary>
        event EventHandler ActiveVisualActiveModeChanged;

        /// <summary>
        /// ActiveVisual 变更引发
        /// </summary>
        event EventHandler ActiveVisualChanged;

        /// <summary>
        /// ActiveVisual 的 VisualState 变更引发
        /// </summary>
        event EventHandler ActiveVisualStateChanged;

        /// <summary>
        /// ActiveVisual 的 WorkingModes 变更引发
        /// </summary>
        event EventHandler<CollectionChangedArgs<IMode>> ActiveVisualWorkingModesChanged;

        /// <summary>
        /// ActiveVisual 的 DisplayMode 变更引发
        /// </summary>
        event EventHandler ActiveVisualDisplayModeChanged;

        /// <summary>
        /// ActiveVisual 的 Application 变更引发
        /// </summary>
        event EventHandler ActiveVisualProbeApplicationChanged;

        /// <summary>
        /// Handlers can cancel a display-format change by setting Cancel.
        /// </summary>
        event CancelEventHandler DisplayFormatChanging;

        /// <summary>
        /// 成功切换图像模式之前引发。
        /// </summary>
        /// <param name="previousDisplayFormat">改变前的布局，不可为null</param>
        /// <param name="currentDisplayFormat">改变后的布局，不可为null</param>
        /// <param name="swapDisplayFormat">交换双幅前的缓冲布局</param>
        /// <param name="resyncModePrameterInPip">是否重新同步模式参数</param>
        event EventHandler<NotifyEventArgs<DisplayFormateChangeArgs>> PreDisplayFormatChange;

        /// <summary>
        /// Raised after the new DisplayFormat is in place.
        /// </summary>
        event EventHandler DisplayFormatChanged;

        event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;

        event EventHandler SizeChanged;

        /// <summary>
        /// Carries the visuals whose post-processing failed.
        /// </summary>
        event EventHandler<NotifyEventArgs<IReadableList<IVisual>>> PostProcessingFailed;
        #endregion

        /// <summary>
        /// True while adorners are being dragged.
        /// </summary>
        bool MovingAdorners { get; }

        /// <summary>
        /// Groups content changes into transactions.
        /// </summary>
        IScanImageContentGuard ContentGuard { get; }
        /// <summary>
        /// Work on the scan image goes through this dispatcher.
        /// </summary>
        IDispatcher Dispatcher { get; }
        ILayoutSchema LayoutSchema { get; }

        /// <summary>
        /// 活动区域
        /// </summary>
        ReferenceAreaEnum ActiveImageArea { get; set; }

        /// <summary>
        /// 活动影像张,返回的不会为空
        /// </summary>
        IVisual ActiveVisual { get; }

        /// <summary>
        /// Current multi-image format; UpdateMultiDisplayFormat sets it.
        /// </summary>
        MultiDisplayFormatEnum DisplayFormat { get; }

        /// <summary>
        /// 获取覆盖层
        /// </summary>
        NotificationList<IAdorner> Adorners { get; }

        /// <summary>
        /// 多幅时所有的onscreen图像是否在滑动
        /// </summary>
        bool AllVisualMoving { get; }

        /// <summary>
        /// 仅仅用来方便使用
        /// </summary>
        ILiveVisual LiveVisual { get; }

        /// <summary>
        /// 获取或设置ScanImage区域大小
        /// </summary>
        IntSize Size { get; set; }

        /// <summary>
        /// ISpecialReplayVisualGetter类型的getter控制
        /// 注意：这个getter没有自动管理visual 释放。所以在获取replayVisual需要在使用完成后清除
        /// </summary>
        ISpecialReplayVisualGetter SpecialReplayVisualGetter { get; }

        /// <summary>
        /// Visual per screen area; entries change along with the display format.
        /// </summary>
        Utilities.NotificationDictionary<ReferenceAreaEnum, IVisual> CurrentVisuals { get; }
        /// <summary>
        /// Raises Initializing.
        /// </summary>
        void Initialize();

        /// <summary>
        /// 结束评审状态，使ScanImage中的所有Visual重新回到Live
        /// </summary>
        void ResetToLive();
        /// <summary>
        /// Freezes every visual, where ResetToLive returns them all to Live.
        /// </summary>
        void FreezeAllVisual();

        /// <summary>
        /// 生成一个图像处理工厂
        /// </summary>
        IProcessManager CreateProcessManager();

        /// <summary>
        /// 回显单张图像
        /// </summary>
        /// <param name="exam">检查</param>
        /// <param name="recordData">图像数据</param>
        void ReplaySingleImageFromData(IExamInfo exam, IStoreRecordData recordData);

        /// <summary>
        /// 根据给定的ActiveArea恢复评审多幅
        /// </summary>
        /// <param name="replayActiveImageAera">评审的活动幅</param>
        ReferenceAreaEnum ReplayClipImages(
            IExamInfo exam, string imageId, IEnumerable<ReplayFileInfo> replayFiles,
            MultiDisplayFormatEnum replayDisplayFormat, ReferenceAreaEnum replayActiveImageAera,
            bool forceChangeDisplayFormat = false, bool forceUseReplayActiveArea = false);

        /// <summary>
        /// Places the clips into the multi-image display at the given active area.
        /// </summary>
        void CopyClipImagesToMultiDisplay(IExamInfo exam, string imageId, IEnumerable<ReplayFileInfo> replayFiles, ReferenceAreaEnum replayActiveImageArea);

        /// <summary>
        /// 改变图像显示模式(一幅，两幅，四幅)
        /// </summary>
        /// <param name="displayFormat">显示布局改变</param>
        /// <param name="activeArea">改变后的活动幅，默认设置为左上角的幅</param>
        /// <param name="launchedByEndUser">是否为用户发起的改变</param>
        /// <param name="needCopy">是否需要拷贝</param>
        /// <param name="isCompare">是否对比(与双幅相关)</param>
        void UpdateMultiDisplayFormat(MultiDisplayFormatEnum displayFormat, ReferenceAreaEnum activeArea = ReferenceAreaEnum.A,
            bool launchedByEndUser = false, bool needCopy = true, bool isCompare = false);

        /// <summary>
        /// 创建一个用于replay的visual,视频播放器和图像播放器
        /// </summary>
        IReplayVisual CreateReplayVisual();

        /// <summary>
        /// Kept only for existing callers; new code should use ActiveVisualChanged.
        /// </summary>
        [Obsolete]
        void OnVisualActiveChanged(object sender, EventArgs e);
        /// <summary>
        /// Raises ImageAreaContentChanged with the areas removed and added.
        /// </summary>
        void RaiseScanImageContentChanged(IList<ReferenceAreaEnum> removed, IList<ReferenceAreaEnum> added);

        /// <summary>
        /// 图像中所有的图来源于不同的患者
        /// </summary>
        bool AreReplayImagesFromMultiPatients();

        /// <summary>
        /// True once the first replayed image has rendered.
        /// </summary>
        bool ReplayImagesFirstImageRendered();

        /// <summary>
        /// Visuals that could extend into space given up by the given visual.
        /// </summary>
        IReadableList<IVisual> GetPossibleExtendVisuals(IVisual visual);

        /// <summary>
        /// 获取在回显视频-帧率不同布局下不同策略
        /// </summary>
        double GetReplayFrameRateStrategy(IProcessManager pm);

        /// <summary>
        /// 清除图像缓存
        /// </summary>
        void ClearVisualCache();

        /// <summary>
        /// CineTime Cache Controller.
        /// </summary>
        IDisposable CacheVisualCineTime();

        /// <summary>
        /// Notification that a visual finished rendering.
        /// </summary>
        void VisualRendered(IVisual visual);
    }
}
