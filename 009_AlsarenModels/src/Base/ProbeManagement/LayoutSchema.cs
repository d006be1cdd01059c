/*
 * Derives every screen metric once in the constructor from four settings, then holds the layout,
 * maximize and rotation state and raises events when they change. Layout changes can be batched
 * with nested locks: LayoutChanged is deferred while any lock is open. It fires once when the last
 * lock closes, and only if the layout then differs from its value at the first lock. Until
 * Initialize hands over the scan image, GetMaxAvailableResultHeight reports MaxImageHeight.
 * Per-visual region customizers are kept in a dictionary keyed by visual.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Functions;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its callers: the layout of the scan image's screen (the main monitor, the
    /// columns beside the image, the full-screen switch, the rotation). The scan image takes the
    /// image area between the columns (MaxImageWidth x MaxImageHeight, which a dual layout halves
    /// by DualImageWidth); the sizes of the visuals are the renderer's, so a visual keeps the size
    /// it is given.
    /// </summary>
    public class LayoutSchema : ILayoutSchema
    {
        /// <summary>
        /// One customizer per visual: registering again replaces it, unregistering removes it, and
        /// a visual without one gets null from GetCustomizeVisualAreaRegions.
        /// </summary>
        private readonly Dictionary<IVisual, Func<IVisualArea, DRect[], DRect[]>> _customizeVisualAreaRegions =
            new Dictionary<IVisual, Func<IVisualArea, DRect[], DRect[]>>();
        private readonly FullScreenFunction _fullScreenFunction = new FullScreenFunction();
        private IScanImage _scanImage;
        private MultiDisplayFormatEnum _layout = MultiDisplayFormatEnum.Single;
        private bool _maximizeImageArea;
        private double _rotation;
        /// <summary>
        /// The depth of nested LockLayoutChange calls; at 0, a layout change raises LayoutChanged
        /// at once.
        /// </summary>
        private int _lockCount;
        /// <summary>
        /// The layout when the outermost lock began, compared with the current one when that lock
        /// ends.
        /// </summary>
        private MultiDisplayFormatEnum _lockedLayout;

        /// <summary>
        /// The main monitor's size and the bars' heights come from the settings (MainWindowLayout);
        /// the image may take 80 to 90 percent of the monitor.
        /// </summary>
        public LayoutSchema()
        {
            MainMonitorWidth = ResourceManager.GetValue("MainWindowLayout", "MainMonitorWidth", 1920);
            MainMonitorHeight = ResourceManager.GetValue("MainWindowLayout", "MainMonitorHeight", 1080);
            TopStatusHeight = ResourceManager.GetValue("MainWindowLayout", "TopStatusHeight", 50);
            BottomStatusHeight = ResourceManager.GetValue("MainWindowLayout", "BottomStatusHeight", 50);
            // With 1920 x 1080 the minimum is 1536 x 864 and the maximum 1728 x 972; the casts
            // truncate toward zero.
            MinImageWidth = (int)(MainMonitorWidth * 0.8);
            MinImageHeight = (int)(MainMonitorHeight * 0.8);
            MaxImageWidth = (int)(MainMonitorWidth * 0.9);
            MaxImageHeight = (int)(MainMonitorHeight * 0.9);
            // Integer division: (864 + 972) / 2 = 918.
            MiddleImageHeight = (MinImageHeight + MaxImageHeight) / 2;
            // 1728 / 2 = 864 for each side of a dual layout.
            DualImageWidth = MaxImageWidth / 2;
            // (1920 - 1728) / 2 = 96. Minimum, maximum and current width are all equal, so the
            // column has no range to resize within.
            LeftColumnWidth = LeftColumnMinWidth = LeftColumnMaxWidth = (MainMonitorWidth - MaxImageWidth) / 2;
            // Taking the remainder instead of halving again puts an odd spare pixel on the right:
            // at 1921 wide the maximum is 1728, the left column 96 and the right 97.
            RightColumnWidth = RightColumnMinWidth = RightColumnMaxWidth = RightColumnMaxWidthHorizontalLayout = MainMonitorWidth - MaxImageWidth - LeftColumnWidth;
            // The logo takes the left column's width and the top bar's height; the hospital label
            // and status icons take the widths of their columns.
            CompanyLogoWidth = LeftColumnWidth;
            CompanyLogoHeight = TopStatusHeight;
            HospitalLabelWidth = LeftColumnWidth;
            StatusIconsWidth = RightColumnWidth;
            LayoutOrientation = LayoutOrientation.Vertical;
        }

        public event EventHandler LayoutChanged;
        public event EventHandler LeftColumnWidthChanged;
        public event EventHandler<CancelNotifyEventArgs<bool>> MaximizeImageAreaChanging;
        public event EventHandler RightColumnWidthChanged;
        public event EventHandler RotationChanged;
        public event EventHandler ScanImageRotationEnableChanged;
        public event EventHandler IsCompactImageLayoutChanged;
        public event EventHandler Updated;

        public int BottomStatusHeight { get; private set; }
        public int CompanyLogoHeight { get; private set; }
        public int CompanyLogoWidth { get; private set; }
        public int DualImageWidth { get; private set; }
        public int HospitalLabelWidth { get; private set; }
        public int StatusIconsWidth { get; private set; }
        public int LeftColumnMaxWidth { get; private set; }
        public int LeftColumnMinWidth { get; private set; }
        public int LeftColumnWidth { get; private set; }
        public int MainMonitorHeight { get; private set; }
        public int MainMonitorWidth { get; private set; }
        public int MaxImageHeight { get; private set; }
        public int MaxImageWidth { get; private set; }
        public int MiddleImageHeight { get; private set; }
        public int MinImageHeight { get; private set; }
        public int MinImageWidth { get; private set; }
        public int RightColumnMaxWidth { get; private set; }
        public int RightColumnMinWidth { get; private set; }
        public int RightColumnWidth { get; private set; }
        public int RightColumnMaxWidthHorizontalLayout { get; private set; }
        public int TopStatusHeight { get; private set; }
        public bool ScanImageRotationEnabled { get { return false; } }
        public bool CompactImageLayout { get { return false; } }
        public LayoutOrientation LayoutOrientation { get; private set; }
        public ImageSizeLevelEnum ImageSizeLevel { get; set; }

        public IFullScreenFunction FullScreenFunction
        {
            get { return _fullScreenFunction; }
        }

        /// <summary>
        /// Raises LayoutChanged on a change, unless a layout lock holds it back.
        /// </summary>
        public MultiDisplayFormatEnum Layout
        {
            get { return _layout; }
            set
            {
                if (_layout != value)
                {
                    _layout = value;
                    // The value is stored even while a lock holds; only the event waits, so
                    // readers see the new layout at once.
                    if (_lockCount == 0)
                    {
                        Raise(LayoutChanged);
                    }
                }
            }
        }

        /// <summary>
        /// A handler of MaximizeImageAreaChanging may refuse the change.
        /// </summary>
        public bool MaximizeImageArea
        {
            get { return _maximizeImageArea; }
            set
            {
                if (_maximizeImageArea == value)
                {
                    return;
                }
                // Handlers see the proposed value; setting Cancel keeps the old one and raises
                // nothing. A change that goes through raises Updated, not LayoutChanged.
                var args = new CancelNotifyEventArgs<bool>(value);
                var handler = MaximizeImageAreaChanging;
                if (handler != null) handler(this, args);
                if (!args.Cancel)
                {
                    _maximizeImageArea = value;
                    Raise(Updated);
                }
            }
        }

        public double Rotation
        {
            get { return _rotation; }
            set
            {
                // Exact double comparison: an angle that differs only by rounding still counts as
                // a change and raises RotationChanged.
                if (_rotation != value)
                {
                    _rotation = value;
                    Raise(RotationChanged);
                }
            }
        }

        public void Initialize(IScanImage scanImage)
        {
            _scanImage = scanImage;
            // Sizes the scan image to the single-layout image area, 1728 x 972 with the default
            // monitor.
            _scanImage.Size = new IntSize(MaxImageWidth, MaxImageHeight);
        }

        public Func<IVisualArea, DRect[], DRect[]> GetCustomizeVisualAreaRegions(IVisual visual)
        {
            Func<IVisualArea, DRect[], DRect[]> result;
            // TryGetValue leaves result null for a visual with no registered customizer.
            _customizeVisualAreaRegions.TryGetValue(visual, out result);
            return result;
        }

        public void RegisterCustomizeVisualAreaRegionsHandler(IEnumerable<IVisual> targetVisuals,
            Func<IVisualArea, DRect[], DRect[]> customizeVisualAreaRegions, bool register)
        {
            foreach (var visual in targetVisuals)
            {
                if (register)
                {
                    _customizeVisualAreaRegions[visual] = customizeVisualAreaRegions;
                }
                else
                {
                    _customizeVisualAreaRegions.Remove(visual);
                }
                // Each area's viewport recomputes its normalization coordinates, on both
                // registering and removing, so it reflects the new customizer or its absence.
                foreach (var area in visual.VisualAreas)
                {
                    area.ViewPort.UpdateNormalizationCoordinate();
                }
            }
        }

        public IntSize GetDepthRelatedVisualSize(double depth, IntSize size, IProbe probe, bool changeWidth = true, bool changeHeight = true)
        {
            return size;
        }

        public IntSize GetScanMaxWidthRelatedVisualSize(double scanMaxWidth, IntSize size, IProbe probe)
        {
            return size;
        }

        public int GetMaxAvailableResultHeight()
        {
            // Before Initialize there is no scan image, so MaxImageHeight is returned.
            return _scanImage == null ? MaxImageHeight : _scanImage.Size.Height;
        }

        public void InvalidateLayout(bool calculateSize)
        {
            // Raised even while a layout lock holds, and whether or not anything changed.
            Raise(LayoutChanged);
        }

        /// <summary>
        /// LayoutChanged is held back until the last lock ends, and raised then if the layout changed.
        /// </summary>
        public IDisposable LockLayoutChange()
        {
            // Post-increment: only the outermost lock (count going from 0 to 1) records the
            // layout, so nested locks compare against the state before the whole batch.
            if (_lockCount++ == 0)
            {
                _lockedLayout = _layout;
            }
            return new LayoutLock(this);
        }

        public IDisposable LockLayoutSizeChange()
        {
            // Shares the same counter, so size locks and layout locks nest with each other.
            return LockLayoutChange();
        }

        public void TryUpdateVisualSize(IVisual visual)
        {
        }

        /// <summary>
        /// The system settings' FullScreen (General page).
        /// </summary>
        public void UpdateFullScreenStateFromSystemSetting()
        {
            var settings = ServiceManager.Instance.GetService<ISystemSettingValues>();
            if (settings != null)
            {
                // Without the settings service the full-screen state is left as it is; false is
                // passed as the setting's default.
                _fullScreenFunction.SetFullScreen(settings.GetParameterValue("FullScreen", false));
            }
        }

        /// <summary>
        /// The system settings' ImageSizeLevel (General page).
        /// </summary>
        public void UpdateImageSizeLevelFromSystemSetting()
        {
            var settings = ServiceManager.Instance.GetService<ISystemSettingValues>();
            if (settings != null)
            {
                // The current level is passed as the default, so an absent setting leaves it
                // unchanged.
                ImageSizeLevel = settings.GetParameterValue("ImageSizeLevel", ImageSizeLevel);
            }
        }

        public bool IsScanImageRotate90Or270()
        {
            // % keeps the sign and Abs folds it: 90, 270, -90 and 450 give true; 0, 180 and 45
            // give false, and so does a fractional angle such as 90.5.
            return Math.Abs(Rotation % 180) == 90;
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private sealed class LayoutLock : IDisposable
        {
            private LayoutSchema _owner;

            public LayoutLock(LayoutSchema owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                // Example: lock at Single, take a nested lock, set Dual, then dispose both; only
                // the second Dispose brings the count to 0, and it raises once. Setting Single
                // again before then raises nothing.
                if (_owner != null && --_owner._lockCount == 0 && _owner._lockedLayout != _owner._layout)
                {
                    _owner.Raise(_owner.LayoutChanged);
                }
                // Clearing the owner makes a repeated Dispose do nothing, so one lock never counts
                // down twice.
                _owner = null;
            }
        }
    }
}
