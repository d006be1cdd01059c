using System;
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
#if DUPLICATE_OUT_OF_BUILD // built from 009_AlsarenModels/src/Base/IMode.cs
    /// <summary>
    /// Read back through LayoutOrientation below.
    /// </summary>
    public enum LayoutOrientation
    {
        Vertical,
        Horizontal
    }

#endif
    /// <summary>
    /// 显示布局定制方案
    /// </summary>
    public interface ILayoutSchema
    {
        int BottomStatusHeight { get; }

        int CompanyLogoHeight { get; }

        int CompanyLogoWidth { get; }

        int DualImageWidth { get; }

        IFullScreenFunction FullScreenFunction { get; }

        int HospitalLabelWidth { get; }

        int StatusIconsWidth { get; }

        /// <summary>
        /// 默认大图还是小图
        /// </summary>
        ImageSizeLevelEnum ImageSizeLevel { get; set; }
        /// <summary>
        /// Current multi-image arrangement; changes are reported through LayoutChanged.
        /// </summary>
        MultiDisplayFormatEnum Layout { get; set; }

        int LeftColumnMaxWidth { get; }

        int LeftColumnMinWidth { get; }

        int LeftColumnWidth { get; }

        int MainMonitorHeight { get; }

        int MainMonitorWidth { get; }

        int MaxImageHeight { get; }

        int MaxImageWidth { get; }

        /// <summary>
        /// 最大化图像显示区域
        /// </summary>
        bool MaximizeImageArea { get; set; }

        int MiddleImageHeight { get; }

        int MinImageHeight { get; }

        int MinImageWidth { get; }

        int RightColumnMaxWidth { get; }

        int RightColumnMinWidth { get; }

        int RightColumnWidth { get; }

        /// <summary>
        /// image 90度挂载 -->方向来源(图像 < 卡 < 探头)
        /// </summary>
        double Rotation { get; set; }

        bool ScanImageRotationEnabled { get; }

        int TopStatusHeight { get; }

        event EventHandler LayoutChanged;

        event EventHandler LeftColumnWidthChanged;

        /// <summary>
        /// Handlers can cancel a MaximizeImageArea change before it takes effect.
        /// </summary>
        event EventHandler<CancelNotifyEventArgs<bool>> MaximizeImageAreaChanging;

        event EventHandler RightColumnWidthChanged;

        event EventHandler RotationChanged;

        event EventHandler ScanImageRotationEnableChanged;

        /// <summary>
        /// 是否是紧凑型布局(图像区域宽度变窄)
        /// </summary>
        bool CompactImageLayout { get; }

        /// <summary>
        /// 是否是紧凑型布局发生变化(图像区域宽度变窄)
        /// </summary>
        event EventHandler IsCompactImageLayoutChanged;

        /// <summary>
        /// 小图布局下右侧最大宽度(横向布局)
        /// </summary>
        int RightColumnMaxWidthHorizontalLayout { get; }

        /// <summary>
        /// 布局方向(纵向，横向)
        /// </summary>
        LayoutOrientation LayoutOrientation { get; }

        event EventHandler Updated;

        /// <summary>
        /// Returns the handler registered for the visual, which rewrites the area regions.
        /// </summary>
        Func<IVisualArea, DRect[], DRect[]> GetCustomizeVisualAreaRegions(
            IVisual visual);

        /// <summary>
        /// The width and height flags allow only one axis to be adjusted for depth.
        /// </summary>
        IntSize GetDepthRelatedVisualSize(double depth, IntSize size, IProbe probe, bool changeWidth = true, bool changeHeight = true);

        /// <summary>
        /// 获取扫描最大宽度相关的visual大小
        /// </summary>
        /// <param name="scanMaxWidth">扫描最大宽度（相对可用大小而言，比如全屏：1.0，半屏0.5，双幅0.25）</param>
        /// <param name="size">visual大小</param>
        /// <param name="probe">当前探头（用于判断宽度是否支持调节）</param>
        /// <returns>返回size限制后的visual大小</returns>
        IntSize GetScanMaxWidthRelatedVisualSize(double scanMaxWidth, IntSize size, IProbe probe);

        /// <summary>
        /// Largest height left for result display.
        /// </summary>
        int GetMaxAvailableResultHeight();

        /// <summary>
        /// Binds the schema to its scan image before layout work.
        /// </summary>
        void Initialize(IScanImage scanImage);

        /// <summary>
        /// 在LockLayoutChange域中手动调用此方法，以触发布局改变事件
        /// </summary>
        void InvalidateLayout(bool calculateSize);

        /// <summary>
        /// The returned IDisposable ends the lock; layout-change events inside it are raised only
        /// through InvalidateLayout.
        /// </summary>
        IDisposable LockLayoutChange();

        IDisposable LockLayoutSizeChange();

        /// <summary>
        /// The register flag adds the handler when true and removes it when false.
        /// </summary>
        void RegisterCustomizeVisualAreaRegionsHandler(
            IEnumerable<IVisual> targetVisuals,
            Func<IVisualArea, DRect[], DRect[]> customizeVisualAreaRegions, bool register);

        /// <summary>
        /// Recomputes a single visual's size only.
        /// </summary>
        void TryUpdateVisualSize(IVisual visual);

        void UpdateFullScreenStateFromSystemSetting();

        void UpdateImageSizeLevelFromSystemSetting();

        /// <summary>
        /// True when the rotation swaps width and height.
        /// </summary>
        bool IsScanImageRotate90Or270();
    }
}
