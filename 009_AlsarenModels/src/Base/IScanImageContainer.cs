/*
 * Hosts the scan image as a snapshot source and carries display switches for live activity,
 * patient privacy, hospital info, measurement info and ink-saving printing. It also exposes
 * viewport and relayout scale data, template sizing, and a scoped way to force the capture region.
 */
using System;
using Alsaren.Render;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 扫描图像的容器.
    /// </summary>
    public interface IScanImageContainer : ISnapshotSource
    {
        /// <summary>
        /// 标识实时过程是否活跃,当active时需要实时的响应变化.
        /// </summary>
        bool Active { get; set; }

        bool AllowsShowPatientPrivacy { get; set; }

        /// <summary>
        /// 当获取或设置容器可用来显示医院信息的时候发生变化.
        /// </summary>
        bool AllowShowHospitalInfo { get; set; }

        /// <summary>
        /// 是否经济型打印
        /// </summary>
        bool IsEconomizePrintingInk { get; set; }

        System.Windows.Media.Imaging.RenderTargetBitmap RenderTargetImage { get; }

        bool SizeFreeTemplate { get; }

        void UpdateTemplateSize(Alsaren.Infrastructure.DataTypes.IntSize scanImageSize);

        IRelayoutImageViewPort GetViewPort();

        bool ShowMeasureInfo { get; set; }

        RelayoutViewPortScale GetRelayoutViewPortScale();

        /// <summary>
        /// The returned IDisposable bounds the forced region. Because D3D9CaptureRegion is a flags
        /// enum, ScanImage and FrameOnly combine into All.
        /// </summary>
        IDisposable CoerciveCaptureRegion(D3D9CaptureRegion region);

        /// <summary>
        /// 隐藏所有测量值
        /// </summary>
        /// <remarks>在进入评审的时候将会隐藏测量值.</remarks>
        void HideMeasureAdorner();
    }
}
