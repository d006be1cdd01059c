using System;
using Alsaren.Infrastructure.Media;
using Alsaren.Models.SpecificImpl.Tutorials;
using Alsaren.Mode.Interfaces.Tutorials;

namespace Alsaren.Models.Tutorials.CueCard.Tutorials
{
    /// <summary>
    ///     cue card工具服务.
    /// </summary>
    public interface ICueCardService
    {
        /// <summary>
        ///     当属性值改变的时候引发变化事件.
        /// </summary>
        event EventHandler ServiceIsEnableChanged;

        /// <summary>
        ///     是否启用教程功能.
        /// </summary>
        bool IsEnable { get; set; }

        /// <summary>
        /// 是否正在显示教程.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is tutorialing; otherwise, <c>false</c>.
        /// </value>
        bool IsTutorialing { get; set; }

        /// <summary>
        ///     显示使用教程的介质类型
        /// </summary>
        IAlsarenMediaElement CurrentMediaControl { get; set; }

        /// <summary>
        /// 滚动查看器缩放变化事件
        /// </summary>
        event EventHandler<ZoomChangedEventArgs> ZoomChanged;

        /// <summary>
        /// 判断滚动查看器是否可放大
        /// </summary>
        bool CanZoomIn { get; }

        /// <summary>
        /// 判断滚动查看器是否可缩小
        /// </summary>
        bool CanZoomOut { get; }

        /// <summary>
        /// 判断滚动查看器是否可恢复
        /// </summary>
        bool CanRestore { get; }

        /// <summary>
        ///     获取滚动查看器缩放之后的宽度.
        /// </summary>
        int ZoomingWidth { get; }

        /// <summary>
        ///     获取滚动查看器缩放之后的高度.
        /// </summary>
        int ZoomHeight { get; }

        /// <summary>
        /// 教程内容是否改变事件
        /// </summary>
        event EventHandler IsTutorialingChanged;

        /// <summary>
        /// 当前教程元素的内容改变事件
        /// </summary>
        event EventHandler CurrentMediaControlChanged;

        /// <summary>
        /// 使用教程的数据
        /// </summary>
        TutorialsDataProvider DataProvider { get; }

        /// <summary>
        /// 放大
        /// </summary>
        void ZoomIn();

        /// <summary>
        /// 缩小
        /// </summary>
        void ZoomOut();

        /// <summary>
        /// 恢复
        /// </summary>
        void ResetImageSize();
    }
}
