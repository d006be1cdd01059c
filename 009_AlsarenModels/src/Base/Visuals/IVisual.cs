using System;
using System.Collections;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Render;
using Alsaren.Enums;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// 能提供和远程图像渲染的组件。
    /// </summary>
    public interface IVisual
    {

        /// <summary>
        /// Exam token this image belongs to; replayed images can be moved to another exam.
        /// </summary>
        ExamToken Exam { get; }

        /// <summary>
        /// Exam this image belongs to, as the modules read it.
        /// </summary>
        IExamInfo ExamInfo { get; }

        /// <summary>
        /// Raised when the exam this image belongs to changes.
        /// </summary>
        event EventHandler ExamInfoChanged;

        /// <summary>
        /// 它处于活动状态,从获取的图像真实时间流中.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// 检查注释的集合接口,看到 <see cref="Comment"/>.
        /// </summary>
        NotificationList<IAdorner> Adorners { get; }

        /// <summary>
        /// 检查注释的集合接口, 看到<see cref="Comment"/>, 但是这些装饰是冻结的和回放-冻结的和回放-access.
        /// </summary>
        NotificationList<IAdorner> CommandsAdorners { get; }

        /// <summary>
        /// 标签的类型是静态色彩图、图片、上图像信息.
        /// </summary>
        LayoutSections LayoutSection { get; }

        /// <summary>
        /// 获取在渲染窗口预期的位置和尺寸 <see cref="IProbe.Manager"/>.
        /// </summary>
        IntRect Region { get; set; }

        /// <summary>
        /// 获取在渲染窗口实际的位置和尺寸 <see cref="IProbe.Manager"/>.
        /// </summary>
        IntRect RenderRegion { get; set; }


        /// <summary>
        /// 获取主要组织区的实施图像.
        /// </summary>
        TissueArea PrimaryTissueArea { get; }

        /// <summary>
        /// 获取相应cine的玩家.
        /// </summary>
        ICinePlayer CinePlayer { get; }

        /// <summary>
        /// 获取或设置之前选择的区域.
        /// </summary>
        ReferenceAreaEnum AreaIndicator { get; set; }

        /// <summary>
        /// 获取或设置显示模式.
        /// </summary>
        DisplayModeEnum DisplayMode { get; set; }

        /// <summary>
        /// 获取在用户面前的模式.
        /// </summary>
        IMode ActiveMode { get; }

        /// <summary>
        /// 获取可用的模式集合.
        /// </summary>
        IReadableList<IMode> AvailableModes { get; }

        /// <summary>
        /// 获取或设置健康状况.
        /// </summary>
        BodyPattern BodyPattern { get; set; }

        /// <summary>
        /// 获取图像的注释集合,包括父级建立前的注释.
        /// </summary>
        IList Comments { get; }

        /// <summary>
        /// 获取"多普勒"模式.
        /// </summary>
        IMode Doppler { get; }

        /// <summary>
        /// 获取“血流”模式.
        /// </summary>
        IMode Flow { get; }

        /// <summary>
        /// 获取“组织和直线图”模式 得到“Bi/组织和直线图”的模式,母公司已经建立前的模式.
        /// </summary>
        IMode TissueTimeMotion { get; }

        /// <summary>
        /// 获取“线阵图”模式,是建立父母之前模式.
        /// </summary>
        IMode TimeMotion { get; }

        /// <summary>
        /// 获取"组织"模式.
        /// </summary>
        IMode Tissue { get; }

        /// <summary>
        /// 获取此实例的工作参数配置管理器.
        /// </summary>
        IProbeManager Manager { get; }

        /// <summary>
        /// 获取管理的参数列表.
        /// </summary>
        IRecordParamList<ParameterBase> Params { get; }

        /// <summary>
        /// 获取用于当前图像的探测器.
        /// </summary>
        IProbe Probe { get; }

        /// <summary>
        /// 获取渲染管理器渲染缓存管理器.
        /// </summary>
        IRenderManager RenderManager { get; }

        /// <summary>
        /// 获取当前图像状态.
        /// </summary>
        BaseState State { get; }

        /// <summary>
        /// True while the image is frozen, so parameter changes no longer reach the live stream.
        /// </summary>
        bool IsFreezed { get; }


        /// <summary>
        /// Visual areas shown by this image; changes to the list are reported by
        /// VisualAreasChanged.
        /// </summary>
        IList<IVisualArea> VisualAreas { get; }

        /// <summary>
        /// 工作模式集合,如果 <paramref name="mode"/> 不添加到集合,被替换正在开发中,这些只适用于父母.
        /// </summary>
        IList<IMode> WorkingModes { get; }


        /// <summary>
        /// 获取的图像功能是支持现在.
        /// </summary>
        INamedList<IFunction> SupportedFunctions { get; }

        /// <summary>
        /// Platform name for this image, kept as a plain string.
        /// </summary>
        string Platform { get; }

        /// <summary>
        /// Pausers pushed while an operation holds this image; last pushed is first removed, so
        /// pushes and pops must pair.
        /// </summary>
        Stack<IVisualPauser> VisualPausers { get; }

        /// <summary>
        /// 发生在显示激活状态.
        /// </summary>
        event EventHandler ActiveChanged;

        /// <summary>
        /// 发生在改变adorners列表.
        /// </summary>
        event EventHandler<CollectionChangedArgs<IAdorner>> AdornersChanged;

        /// <summary>
        /// 发生在改变adorners列表, 但是这些装饰是冻结的和回放.
        /// </summary>
        event EventHandler<CollectionChangedArgs<IAdorner>> CommandsAdornersChanged;

        /// <summary>
        /// 发生前一个区域改变的时候.
        /// </summary>
        event EventHandler PreRegionChanged;

        /// <summary>
        /// 区域发生变化时.
        /// </summary>
        event EventHandler RegionChanged;

        /// <summary>
        /// 释放前.
        /// </summary>
        event EventHandler PreRelease;

        /// <summary>
        /// Raised after ActiveMode has switched to another mode.
        /// </summary>
        event EventHandler ActiveModeChanged;

        /// <summary>
        /// Raised after DisplayMode has been set to a new value.
        /// </summary>
        event EventHandler DisplayModeChanged;

        /// <summary>
        /// Raised after the probe has been replaced, following ProbeChanging.
        /// </summary>
        event EventHandler ProbeChanged;

        /// <summary>
        /// Raised before the probe is replaced, while the old probe is still in place.
        /// </summary>
        event EventHandler ProbeChanging;

        /// <summary>
        /// Raised when State changes, for example on freeze or unfreeze.
        /// </summary>
        event EventHandler StateChanged;

        /// <summary>
        /// 发生之前,工作模式集合发生变化.
        /// </summary>
        event EventHandler<CollectionChangedArgs<IMode>> PreWorkingModesChanged;

        /// <summary>
        /// 发生,工作模式集合发生变化.
        /// </summary>
        event EventHandler<CollectionChangedArgs<IMode>> WorkingModesChanged;
        /// <summary>
        /// Raised after the VisualAreas list gains or loses an area.
        /// </summary>
        event EventHandler<CollectionChangedArgs<IVisualArea>> VisualAreasChanged;
        /// <summary>
        /// Raised after the AvailableModes list changes.
        /// </summary>
        event EventHandler<CollectionChangedArgs<IMode>> AvailableModesChanged;




        /// <summary>
        /// 创建一个确保用于图像的访问 <see cref="IProbeManager"/>.
        /// </summary>
        /// <returns>处理一个 <see cref="IProbeManager"/>.</returns>
        IDisposable CreateProcessManagerTransaction();

        /// <summary>
        /// 创建一种保证视觉'RenderTransaction'和 'ManagerTransaction'.
        /// </summary>
        /// <param name="withAcq">是否申请“RenderManager的”交易.</param>
        /// <returns>事物物体.</returns>
        IDisposable CreateTransaction(bool withAcq = true);

        /// <summary>
        /// 锁定工作模式更改事件,因此,在此事务的工作模式不会更改.
        /// </summary>
        /// <returns>引发事件.</returns>
        IDisposable LockOnWorkingModesChanged();

        /// <summary>
        /// 在特定模式下获取具体参数。
        /// </summary>
        /// <param name="mode">模式</param>
        /// <param name="name">参数键</param>
        /// <returns>参数的值.</returns>
        object GetParameter(IMode mode, RecordParams name);

        /// <summary>
        /// 在特定模式下设置具体参数。
        /// </summary>
        /// <param name="mode">模式</param>
        /// <param name="name">参数键</param>
        /// <param name="value">参数的值</param>
        void SetParameter(IMode mode, RecordParams name, object value);

        /// <summary>
        /// 修改当前模式具体模式参数
        /// </summary>
        /// <param name="name">参数键</param>
        /// <param name="value">参数的值</param>
        void SetParameter(RecordParams name, object value);

        /// <summary>
        /// 保存这张图片到目标文件.
        /// </summary>
        /// <param name="targetFilePath">目标文件.</param>
        /// <param name="state">图像基本状态.</param>
        /// <param name="configuration">存储配置.</param>
        /// <param name="extraCommand">额外的命令,如果它不是"null", 在生成图像和储存.</param>
        /// <param name="coerciveStoreType"> 强制存储类型,如果不是null</param>
        void StoreImage(string targetFilePath, BaseState state, IStoreConfiguration configuration, IExtraCommand extraCommand, string coerciveStoreType = null);

        /// <summary>
        /// Stores without a store configuration, as the clipboard does.
        /// </summary>
        void StoreImage(string targetFilePath, BaseState state, IExtraCommand extraCommand, string coerciveStoreType = null);

        /// <summary>
        /// 卸载所有模式,直到只剩下了“B”/“C”.
        /// </summary>
        void UnloadAllModes();

        /// <summary>
        /// 上传当前状态.
        /// </summary>
        void UploadState();

        /// <summary>
        /// 切换启动/停止Cineloop.
        /// </summary>
        /// <param name="start">是否开始.</param>
        /// <returns> True 如果交换机是成功的. </returns>
        bool SwitchCineloop(bool start);

        /// <summary>
        /// 设置用于图像的探测器.
        /// </summary>
        /// <param name="probe">探头用于可视迫使重置参数.</param>
        /// <param name="forceReset">是否重置参数.</param>
        /// <remarks>
        /// forceReset == false, 可以激活到本图像通过使用这种方法,探针参数和区域参数是没有变化,但。
        /// </remarks>
        void SetProbe(IProbe probe, bool forceReset = true);

        /// <summary>
        /// 清除重放 adorners, 只有用于图片的重播.
        /// </summary>
        void ClearReplayedAdorners(bool clearClipImageId = true);

        /// <summary>
        /// 获取当前图像可用的模式名称.
        /// </summary>
        /// <returns>模式的名称.</returns>
        IEnumerable<string> GetWorkingModeNames();
    }
}
