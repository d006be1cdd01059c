/*
 * Describes the screen layout: the display format, image-area maximizing, full screen, rotation
 * and image size level, plus read-only pixel sizes for the monitor, status bars, columns, logo,
 * label and image areas. Changes are signalled through events, and MaximizeImageAreaChanging
 * carries cancellable arguments, so a listener can stop the change. Initialize takes the scan
 * image, and the two Update methods take their state from system settings. InvalidateLayout takes
 * a flag that says whether sizes are calculated.
 */
using System;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    public interface ILayoutSchema
    {
        bool MaximizeImageArea { get; set; }

        IFullScreenFunction FullScreenFunction { get; }

        MultiDisplayFormatEnum Layout { get; set; }

        int MainMonitorWidth { get; }

        int MainMonitorHeight { get; }

        int TopStatusHeight { get; }

        int BottomStatusHeight { get; }

        int LeftColumnWidth { get; }

        int RightColumnWidth { get; }

        int CompanyLogoWidth { get; }

        int CompanyLogoHeight { get; }

        int HospitalLabelWidth { get; }

        int LeftColumnMaxWidth { get; }

        int LeftColumnMinWidth { get; }

        int RightColumnMaxWidth { get; }

        int RightColumnMinWidth { get; }

        int MaxImageHeight { get; }

        int MiddleImageHeight { get; }

        int MinImageHeight { get; }

        int MaxImageWidth { get; }

        int MinImageWidth { get; }

        int DualImageWidth { get; }

        ImageSizeLevelEnum ImageSizeLevel { set; get; }

        bool ScanImageRotationEnabled { get; }

        double Rotation { get; set; }

        #region Events

        event EventHandler LayoutChanged;

        event EventHandler LeftColumnWidthChanged;

        event EventHandler RightColumnWidthChanged;

        event EventHandler<CancelNotifyEventArgs<bool>> MaximizeImageAreaChanging;

        event EventHandler RotationChanged;

        event EventHandler ScanImageRotationEnableChanged;
        #endregion

        int GetMaxAvailableResultHeight();

        void Initialize(IScanImage scanImage);

        void UpdateFullScreenStateFromSystemSetting();

        void UpdateImageSizeLevelFromSystemSetting();

        void TryUpdateVisualSize(IVisual visual);

        void InvalidateLayout(bool calculateSize);

        /// <summary>
        /// Returns an integer size for a linear visual, given an imaging depth, whether time motion
        /// is included, and the probe.
        /// </summary>
        Int32Size GetDepthRelatedLinearVisualSize(double depth, bool withTimeMotion, IProbe probe);

        /// <summary>
        /// Adds or removes a callback for the given visuals, depending on the register flag. The
        /// callback receives a visual area and its rectangles and returns replacement rectangles.
        /// GetCustomizeVisualAreaRegions looks up the callback for a single visual.
        /// </summary>
        void RegisterCustomizeVisualAreaRegionsHandler(System.Collections.Generic.IEnumerable<IVisual> targetVisuals,
            Func<VisualAreas.IVisualArea, System.Windows.Rect[], System.Windows.Rect[]> customizeVisualAreaRegions,
            bool register);

        /// <summary>
        /// The returned IDisposable scopes the lock, so wrap the call in a using block.
        /// </summary>
        IDisposable LockLayoutChange();

        Func<VisualAreas.IVisualArea, System.Windows.Rect[], System.Windows.Rect[]> GetCustomizeVisualAreaRegions(
            IVisual visual);
    }
}
