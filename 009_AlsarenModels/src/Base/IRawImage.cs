using System;
using Alsaren.DataManager.Render;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 原始图像，它表示一帧可被绘制的图像类型，所谓“原始图像”，它是针对显示图像来说的，也就是能被显示出来的图像。
    /// </summary>
    public interface IRawImage
    {
        /// <summary>
        /// 图像已被渲染
        /// </summary>
        event EventHandler Render;

        /// <summary>
        /// 图像被注册，允许渲染图像
        /// </summary>
        /// <param name="renderManager">负责图像渲染的管理器</param>
        void RegisterSource(IRenderManager renderManager);

        /// <summary>
        /// 图像被解除注册，不在允许渲染图像
        /// </summary>
        /// <param name="renderManager">负责图像渲染的管理器</param>
        void UnregisterSource(IRenderManager renderManager);

        /// <summary>
        /// 当前图像固定的图像
        /// </summary>
        IReadableList<IPinnedImage> PinnedImages { get; }

        /// <summary>
        /// 当前图像固定的图像已改变
        /// </summary>
        event EventHandler<CollectionChangedArgs<IPinnedImage>> PinnedImagesChanged;
    }
}
