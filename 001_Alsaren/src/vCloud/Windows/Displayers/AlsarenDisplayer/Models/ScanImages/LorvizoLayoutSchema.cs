/*
 * Lays out the scan image's visuals as rows of side-by-side regions and keeps the scan image size
 * in step with them. InvalidateLayout can first refresh each visual's size through
 * UpdateVisualSize. It then places the areas by display format through HorizontalStackVisuals.
 * Finally it copies the computed regions onto the visuals with UpdateVisualRegion. Changes to the
 * scan image size happen inside a ContentGuard transaction, and the processing breaker turns away
 * re-entrant layout passes. LockLayoutChange hands out one shared, counted lock that raises
 * LayoutChanged when the last holder disposes it, if Layout differs from its value when the lock
 * was created.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.DataTypes;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Functions;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.ScanImages
{
    public class LorvizoLayoutSchema : ILayoutSchema
    {
        /// <summary>
        /// Holds the outstanding layout lock, or null when none is held; every caller of
        /// LockLayoutChange shares this one instance.
        /// </summary>
        private LayoutUpdateLock _locker;
        private IScanImage _scanImage;
        /// <summary>
        /// While processing is paused, InvalidateLayout returns at once, so the nested
        /// InvalidateLayout(false) call that UpdateVisualSize makes during a layout pass does
        /// nothing.
        /// </summary>
        private readonly ProcessingBreaker _breaker;
        /// <summary>
        /// Maps each visual to at most one region-customizing handler; a second registration for
        /// the same visual is rejected until the first is unregistered.
        /// </summary>
        private readonly Dictionary<IVisual, Func<IVisualArea, DRect[], DRect[]>> _customizeVisualAreaRegions;
    
        public MultiDisplayFormatEnum Layout { get; set; }
        /// <summary>
        /// Only the monitor sizes, BottomStatusHeight, PlayerHeight and the image width and height
        /// limits get values in this class; the other private-set sizes stay 0.
        /// </summary>
        public int MainMonitorWidth { get; private set; }
        public int MainMonitorHeight { get; private set; }
        public int TopStatusHeight { get; private set; }
        public int BottomStatusHeight { get; private set; }
        public int LeftColumnWidth { get; private set; }
        public int RightColumnWidth { get; private set; }
        public int CompanyLogoWidth { get; private set; }
        public int CompanyLogoHeight { get; private set; }
        public int HospitalLabelWidth { get; private set; }
        public int LeftColumnMaxWidth { get; private set; }
        public int LeftColumnMinWidth { get; private set; }
        public int RightColumnMaxWidth { get; private set; }
        public int RightColumnMinWidth { get; private set; }
        public int MaxImageHeight { get; private set; }
        public int MiddleImageHeight { get; private set; }
        public int MinImageHeight { get; private set; }
        public int MaxImageWidth { get; private set; }
        public int MinImageWidth { get; private set; }
        public int DualImageWidth { get; private set; }
        public bool MaximizeImageArea { get; set; }
        public IFullScreenFunction FullScreenFunction { get; private set; }
        public ImageSizeLevelEnum ImageSizeLevel { get; set; }
        public int PlayerHeight { get; private set; }
        public bool ScanImageRotationEnabled { get;  private set; }
        public double Rotation { get; set; }

        public int StatusIconsWidth { get; private set; }
        public bool CompactImageLayout { get; private set; }
        public int RightColumnMaxWidthHorizontalLayout { get; private set; }
        public LayoutOrientation LayoutOrientation { get; private set; }
        public event EventHandler IsCompactImageLayoutChanged;
        public event EventHandler Updated;

        public event EventHandler LayoutChanged;
        public event EventHandler LayoutCompleted;
        protected virtual void OnLayoutCompleted()
        {
            LayoutCompleted?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler LeftColumnWidthChanged;
        protected virtual void OnLeftColumnWidthChanged()
        {
            LeftColumnWidthChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler RightColumnWidthChanged;
        protected virtual void OnRightColumnWidthChanged()
        {
            RightColumnWidthChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler<CancelNotifyEventArgs<bool>> MaximizeImageAreaChanging;
        protected virtual void OnMaximizeImageAreaChanging(CancelNotifyEventArgs<bool> e)
        {
            MaximizeImageAreaChanging?.Invoke(this, e);
        }
        public event EventHandler RotationChanged;
        protected virtual void OnRotationChanged()
        {
            RotationChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler ScanImageRotationEnableChanged;
        protected virtual void OnScanImageRotationEnableChanged()
        {
            ScanImageRotationEnableChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// SetImageSize runs before anything else and reads only the screen size. If the
        /// BottomStatusHeight setting is not numeric, Convert.ToInt32 throws and construction
        /// fails.
        /// </summary>
        public LorvizoLayoutSchema(IScanImage scanImage)
        {
            this.SetImageSize();
            this.PlayerHeight = 100;
            this.BottomStatusHeight = Convert.ToInt32(ResourceManager.AppSettings("MainWindowLayout", "BottomStatusHeight", "50"));
            this.MainMonitorHeight = (int)SystemParameters.PrimaryScreenHeight;
            this.MainMonitorWidth = (int)SystemParameters.PrimaryScreenWidth;
            _customizeVisualAreaRegions = new Dictionary<IVisual, Func<IVisualArea, DRect[], DRect[]>>();

            _scanImage = scanImage;
            _breaker = new ProcessingBreaker();
        }

        /// <summary>
        /// Picks image size limits by matching the primary screen size, formatted as
        /// "width,height", against known resolutions. A size not listed, such as 1600x900, falls to
        /// the default and gets 80% and 90% of the screen: min 1280x720, max 1440x810.
        /// </summary>
        private void SetImageSize()
        {
            double width = SystemParameters.PrimaryScreenWidth;
            double height = SystemParameters.PrimaryScreenHeight;
            var s = String.Format("{0},{1}",width,height);
            switch (s)
            {
                case "1920,1080"://16:9 宽屏
                    this.MinImageWidth = 1366;
                    this.MinImageHeight = 768;
                    this.MaxImageWidth = 1600;
                    this.MaxImageHeight = 900;
                    break;
                case "1366,768"://16:9 新宽屏:1360
                case "1360,768":
                case "1366,600":
                case "1280,800"://16:10 宽屏
                case "1280,768":
                case "1280,600":
                    this.MinImageWidth = 1024;
                    this.MinImageHeight = 567;
                    this.MaxImageWidth = 1200;
                    this.MaxImageHeight = 664;
                    break;
                case "1024,768"://4:3
                    this.MinImageWidth = 800;
                    this.MinImageHeight = 450;
                    this.MaxImageWidth = 900;
                    this.MaxImageHeight = 567;
                    break;
                default://缩放或1680*1050（暂不支持）
                    this.MinImageWidth = (int)(width * 0.8);
                    this.MinImageHeight = (int)(height * 0.8);
                    this.MaxImageWidth = (int)(width * 0.9);
                    this.MaxImageHeight = (int)(height * 0.9);
                    break;
            }
        }
        
        /// <summary>
        /// Reports the scan image's current height, or MaxImageHeight when there is no scan image.
        /// </summary>
        public int GetMaxAvailableResultHeight()
        {
            if (_scanImage == null) return this.MaxImageHeight;
            return _scanImage.Size.Height;
        }

        /// <summary>
        /// Its parameter is ignored, so the scan image stays the one given to the constructor.
        /// </summary>
        public void Initialize(IScanImage scanImage)
        {
        }

        public void UpdateFullScreenStateFromSystemSetting()
        {
            throw new NotSupportedException();
        }

        public void UpdateImageSizeLevelFromSystemSetting()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Outside a transaction, the size update can start a nested InvalidateLayout(false) if the
        /// visual's size or padding changed.
        /// </summary>
        public void TryUpdateVisualSize(IVisual visual)
        {
            if (_scanImage.ContentGuard.InTransaction())
            {
                // The TryUpdateVisualSize will be called when a transaction is terminated. So just quit.
                return;
            }
            this.UpdateVisualSize(visual);
        }

        /// <summary>
        /// Pass calculateSize as true to ask every current visual for its size again before
        /// placement. Pass false to reuse the sizes already stored on each visual's
        /// VisualSizeTrigger.
        /// </summary>
        public void InvalidateLayout(bool calculateSize)
        {
            if (_breaker.Paused)
            {
                return;
            }
            
            // Processing stays paused for the whole pass, including the size updates, so any
            // invalidation they set off is dropped. This pass already places every visual.
            using (_breaker.PauseProcessing())
            {
                IntSize newSize;
                if (calculateSize)
                {
                    foreach (var v in _scanImage.CurrentVisuals.Values)
                    {
                        this.UpdateVisualSize(v);
                    }
                }

                switch (_scanImage.DisplayFormat)
                {
                    case MultiDisplayFormatEnum.Single:
                        newSize = HorizontalStackVisuals(0, new[] { ReferenceAreaEnum.A });
                        break;
                    case MultiDisplayFormatEnum.Dual:
                        newSize = HorizontalStackVisuals(0, new[] { ReferenceAreaEnum.A, ReferenceAreaEnum.B });
                        break;
                    // Quad stacks two rows: C and D start at the height of the A/B row. The total
                    // is the wider row by the two heights added, for example rows 800x300 and
                    // 700x250 give 800x550.
                    case MultiDisplayFormatEnum.Quad:
                       var topArea = HorizontalStackVisuals(0, new[] { ReferenceAreaEnum.A, ReferenceAreaEnum.B });
                       var bottomArea = HorizontalStackVisuals(topArea.Height, new[] { ReferenceAreaEnum.C, ReferenceAreaEnum.D });

                        newSize = new IntSize(
                            Math.Max(topArea.Width, bottomArea.Width),
                            topArea.Height + bottomArea.Height);
                        break;
                    default:
                        throw new ArgumentException(string.Format("Unknow display format: {0}.", _scanImage.DisplayFormat));
                }

                // A size change is made inside a transaction so that TryUpdateVisualSize calls
                // made meanwhile return early. The regions are pushed to the visuals before the
                // transaction ends.
                if (_scanImage.Size != newSize)
                {
                    using (_scanImage.ContentGuard.StartTransaction())
                    {
                        _scanImage.Size = newSize;
                        UpdateVisualRegion();
                        _scanImage.ContentGuard.EndTransaction(null);
                    }
                }
                else
                {
                    // 对于单幅与双幅，输入的整个图像区域的大小正好是显示图像的区域，因此针对窗口大小的改变，需要更新每幅图像的大小。[Look at CL19012237]
                    // 这个Bug主要是由于PropertyPanel与StatusPanel的加入，Content.ActualWidth与Content.ActualHeight不能判断图像区域是否已经改变。
                    UpdateVisualRegion();
                }
            }
        }

        public Int32Size GetDepthRelatedLinearVisualSize(double depth, bool withTimeMotion, IProbe probe)
        {
            throw new NotSupportedException();
        }

        public IntSize GetDepthRelatedVisualSize(double depth, IntSize size, IProbe probe, bool changeWidth = true, bool changeHeight = true)
        {
            throw new NotSupportedException();
        }

        public IntSize GetScanMaxWidthRelatedVisualSize(double scanMaxWidth, IntSize size, IProbe probe)
        {
            throw new NotSupportedException();
        }

        public IDisposable LockLayoutSizeChange()
        {
            return LockLayoutChange();
        }

        /// <summary>
        /// Uses the remainder after dividing by 180 and ignores its sign, so 90, 270, -90 and 450
        /// all count and 0, 180 and 360 do not.
        /// </summary>
        public bool IsScanImageRotate90Or270()
        {
            return Math.Abs(Rotation % 180) == 90;
        }

        /// <summary>
        /// Registers or unregisters one handler for every visual given. Each visual is handled in
        /// turn, so an exception partway through leaves the earlier visuals already changed. When
        /// unregistering a visual that has no entry, the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void RegisterCustomizeVisualAreaRegionsHandler(IEnumerable<IVisual> targetVisuals
            , Func<IVisualArea, DRect[], DRect[]> customizeVisualAreaRegions, bool register)
        {
            if (targetVisuals == null)
            {
                throw new ArgumentNullException("targetVisuals");
            }

            if (customizeVisualAreaRegions == null)
            {
                throw new ArgumentNullException("customizeVisualAreaRegions");
            }

            foreach (IVisual visual in targetVisuals)
            {
                if (register)
                {
                    if (_customizeVisualAreaRegions.ContainsKey(visual))
                    {
                        throw new InvalidOperationException("Can't register another handler before unregister current handler.");
                    }

                    _customizeVisualAreaRegions[visual] = customizeVisualAreaRegions;
                }
                else
                {
                    if (_customizeVisualAreaRegions[visual] != customizeVisualAreaRegions)
                    {
                        throw new InvalidOperationException("Can't unregister a handler that is not registered.");
                    }

                    _customizeVisualAreaRegions.Remove(visual);
                }
                //  刷新Viewport的Normalization
                foreach (IVisualArea area in visual.VisualAreas)
                {
                    area.ViewPort.UpdateNormalizationCoordinate();
                }
            }
        }

        /// <summary>
        /// Nested calls only raise the counter. Two calls give Counter 2: the first Dispose lowers
        /// it to 1 and does nothing else, and the second compares Layout with the value saved at
        /// creation.
        /// </summary>
        public IDisposable LockLayoutChange()
        {
            if (_locker != null)
            {
                _locker.Counter++;
            }
            else
            {
                _locker = new LayoutUpdateLock(this);
            }

            return _locker;
        }

        /// <summary>
        /// Returns null when no handler is registered for the visual.
        /// </summary>
        public Func<IVisualArea, DRect[], DRect[]> GetCustomizeVisualAreaRegions(IVisual visual)
        {
            Func<IVisualArea, DRect[], DRect[]> result;
            _customizeVisualAreaRegions.TryGetValue(visual, out result);

            return result;
        }

        /// <summary>
        /// In this class it is raised only by the layout lock when the last holder disposes it.
        /// </summary>
        protected virtual void OnLayoutChanged()
        {
            if (this.LayoutChanged != null)
            {
                this.LayoutChanged(this, EventArgs.Empty);
            }
        }

        #region Helper

        /// <summary>
        /// Asks the visual's working schema for a fresh layout and writes size and padding back
        /// only if either changed. It then re-lays out without recomputing sizes, which avoids
        /// updating every visual again, and skips this inside a transaction.
        /// </summary>
        private void UpdateVisualSize(IVisual visual)
        {
            var trigger = (VisualSizeTrigger)visual.SupportedFunctions["VisualSizeTrigger"];
            var newLayout = trigger.GetWorkingSchema().UpdateLayout();
            if (trigger.Size != newLayout.Size || trigger.Padding != newLayout.Padding)
            {
                trigger.Size = newLayout.Size;
                trigger.Padding = newLayout.Padding;

                if (!_scanImage.ContentGuard.InTransaction())
                {
                    this.InvalidateLayout(false);
                }
            }
        }

        /// <summary>
        /// Places the visuals of the given areas left to right at topOffset and sets each one's
        /// Region inside its padding. It returns the row width and its tallest height. Example: two
        /// 400x300 visuals with padding left 10, right 20, top 5, bottom 5 get regions
        /// (10,5,380,295) and (410,5,780,295), and the result is 800x300.
        /// </summary>
        private IntSize HorizontalStackVisuals(int topOffset, IEnumerable<ReferenceAreaEnum> areas)
        {
            int totalWidth = 0, maxHeight = 0;
            foreach (var area in areas)
            {
                var trigger = (VisualSizeTrigger)_scanImage.CurrentVisuals[area].SupportedFunctions["VisualSizeTrigger"];

                int t = topOffset + trigger.Padding.Top;
                totalWidth += trigger.Padding.Left;
                int w = trigger.Size.Width - trigger.Padding.Left - trigger.Padding.Right;
                int h = trigger.Size.Height - trigger.Padding.Top - trigger.Padding.Bottom;

                trigger.Region = new IntRect(totalWidth, t, totalWidth + w, t + h);

                // Moves past the visual's full width; the left padding was already added above.
                totalWidth += trigger.Size.Width - trigger.Padding.Left;
                maxHeight = Math.Max(maxHeight, trigger.Size.Height);
            }

            return new IntSize(totalWidth, maxHeight);
        }

        /// <summary>
        /// Copies the regions HorizontalStackVisuals computed onto the visuals themselves. It runs
        /// even when the total size is unchanged, so regions inside the image still reach the
        /// visuals.
        /// </summary>
        private void UpdateVisualRegion()
        {
            foreach (var visual in _scanImage.CurrentVisuals.Values)
            {
                var trigger = (VisualSizeTrigger)visual.SupportedFunctions["VisualSizeTrigger"];
                visual.Region = trigger.Region;
            }
        }
        #endregion

        /// <summary>
        /// The counted lock returned by LockLayoutChange. It records Layout when created and
        /// compares it with Layout when released.
        /// </summary>
        private class LayoutUpdateLock : IDisposable
        {
            private readonly LorvizoLayoutSchema _owner;
            private readonly MultiDisplayFormatEnum _backupLayout;

            public int Counter { get; set; }

            public LayoutUpdateLock(LorvizoLayoutSchema owner)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException("owner");
                }

                _owner = owner;
                _backupLayout = _owner.Layout;
                this.Counter = 1;
            }

            /// <summary>
            /// Implemented explicitly, so it can be reached only through IDisposable, such as a
            /// using block. Clearing the owner's lock field lets the next LockLayoutChange record
            /// Layout again.
            /// </summary>
            void IDisposable.Dispose()
            {
                if (--this.Counter <= 0)
                {
                    if (_backupLayout != _owner.Layout)
                    {
                        _owner.OnLayoutChanged();
                    }

                    _owner._locker = null;
                }
            }
        }

    }
}
