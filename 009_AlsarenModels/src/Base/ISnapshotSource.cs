/*
 * Captures the image as a native bitmap, either by region or through a slow path, or as a
 * printable bitmap source. It also lists the visuals' viewports for relayout.
 */
using System;
using System.Collections.Generic;
using Alsaren.Render;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 图像捕获的源
    /// </summary>
    public interface ISnapshotSource
    {
        NativeBitmap Capture(D3D9CaptureRegion captureRegion);

        /// <summary>
        /// 开始创捕捉的任务
        /// </summary>
        IDisposable StartCaptureSession();

        NativeBitmap TakeSnapshotSlow();

        /// <summary>
        /// 获取对应打印图像的image
        /// </summary>
        IBitmapSource TakeSnapshot();

        List<IRelayoutImageViewPort> GetVisualsViewPort();
    }
}
