/*
 * Keeps an observable, timestamp-ordered list of clip image view models in step with the clipboard
 * service, and marks which one is selected from the active replay visual of the scan image. The
 * constructor subscribes to clipboard, cursor and scan image events. Collection changes rebuild
 * the list, and visual or area changes rerun UpdateImageSelection, which sets selection and area
 * indicators and refreshes the previous/next commands. Mouse enter widens the panel when the
 * cursor is shown, and mouse leave narrows it. Mouse leave may also start a delayed action that
 * later asks the clipboard service to manipulate the cine loop, and mouse input keeps calling
 * BeginInvoke on it while it is pending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.FourDMode;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ClipboardModule.View.ClipImage;
using Alsaren.Services.InputServices;

namespace Alsaren.Modules.ClipboardModule.View
{
    /// <summary>
    ///     显示剪贴簿的VM
    /// </summary>
    public class ClipboardViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Set true after every SelectClipImage attempt, even a failed one. Mouse leave consumes it
        /// (sets it false) when it starts the delayed action. Mouse leave also clears it when the
        /// top UI is not the touch panel root or a 3D view is active.
        /// </summary>
        private bool _canStartChoosingFrame;
        private double _maxWidth;

        /// <summary>
        /// Collapsed width, taken from the layout's left column width.
        /// </summary>
        private readonly double _singleColumnWidth;
        /// <summary>
        /// Expanded width used on mouse enter while the cursor is shown.
        /// </summary>
        private readonly double _extendedWidth;

        private readonly ICursorService _cursorService;
        private readonly Func<DependencyObject, bool> _clickOnClipboard;

        /// <summary>
        /// Pending-state aware delay whose begin/cancel hooks attach and detach the global
        /// PostProcessInput handler.
        /// </summary>
        private readonly ExtendedDelayAction _hideCursorDelayAction;

        #endregion

        #region Properties

        /// <summary>
        /// 剪贴簿中的图像
        /// </summary>
        public ObservableCollection<ClipImageViewModel> ClipImages { get; private set; }

        /// <summary>
        /// Computed from the list, so its change notification is raised by hand in
        /// OnClipImagesCollectionChanged.
        /// </summary>
        public bool IsShowClipBoard
        {
            get { return this.ClipImages.Count > 0; }
        }

        public double MaxWidth
        {
            get { return this._maxWidth; }
            private set
            {
                // The 1E-6 tolerance keeps floating-point noise from raising a PropertyChanged
                // that would relayout the view.
                if (!NumericTools.AlmostEquals(this._maxWidth, value, 1E-6))
                {
                    this._maxWidth = value;
                    this.RaisePropertyChanged(() => this.MaxWidth);
                }
            }
        }

        /// <summary>
        /// 单个显示的ClipImage的数量
        /// </summary>
        public int QuantityContainedPerColumn { get; private set; }

        /// <summary>
        /// 鼠标进入时触发的命令
        /// </summary>
        public Command MouseEnterCommand { get; private set; }

        /// <summary>
        /// 鼠标离开时触发的命令
        /// </summary>
        public Command MouseLeaveCommand { get; private set; }

        /// <summary>
        /// 播放前一个clip
        /// </summary>
        public Command PlayPreviousClipCommand { get; private set; }

        /// <summary>
        /// 播放后一个clip
        /// </summary>
        public Command PlayNextClipCommand { get; private set; }

        public bool IsShowPlayButton
        {
            get { return this.IsShowClipBoard; }
        }

        /// <summary>
        /// Linear scan returning the first selected index, or -1 when the list is empty or nothing
        /// is selected. It rescans on every read, so callers that read it twice pay twice.
        /// </summary>
        private int SelectedClipIndex
        {
            get
            {
                if (ClipImages.Count > 0)
                {
                    for (int i = 0; i < ClipImages.Count; i++)
                    {
                        if (ClipImages[i].IsSelected)
                        {
                            return i;
                        }
                    }
                }
                return -1;
            }
        }

        #endregion

        #region Constructor

        public ClipboardViewModel()
        {
            // 鼠标进入时触发的命令
            this.MouseEnterCommand = new Command("MouseEnter", this.OnMouseEnterCommandExecute);
            this.MouseEnterCommand.Description = "MouseEnter";

            // 鼠标离开时触发的命令
            this.MouseLeaveCommand = new Command("MouseLeave", this.OnMouseLeaveCommandExecute);
            this.MouseLeaveCommand.Description = "MouseLeave";

            // The can-execute delegates depend on SelectedClipIndex, so ResetClipPlayBtnState must
            // be called whenever selection or the list changes.
            this.PlayPreviousClipCommand = new Command("PlayPreviousClip", this.OnPlayPreviousClipCommandExcute, this.OnPlayPreviousClipCommandCanExcute);
            this.PlayPreviousClipCommand.Description = "PlayPreviousClip";

            this.PlayNextClipCommand = new Command("PlayNextClip", this.OnPlayNextClipCommandExcute, this.OnPlayNextClipCommandCanExcute);
            this.PlayNextClipCommand.Description = "PlayNextClip";

            var clipService = ServiceManager.Instance.GetService<IClipboardService>();
            // The handlers below read ClipImages, which is only assigned further down; the initial
            // sync is therefore done explicitly after creating it.
            clipService.ClipImagesCollectionChanged += this.OnClipImagesCollectionChanged;
            clipService.ClipImgCheckInvalid += this.OnClipImgCheckInvalid;
            this._cursorService = ServiceManager.Instance.GetService<ICursorService>();
            this._cursorService.CursorStateChanged += this.CursorServiceOnCursorStateChanged;
            // Lets the service ask this view model whether a clicked element belongs to a clip
            // image; see ClickOnClipboard.
            clipService.RegistClickOnClipboardActionFunc(this.ClickOnClipboard);

            this.ClipImages = new ObservableCollection<ClipImageViewModel>();

            //若服务中有未加载的图片,收到事件发布
            if (clipService.ClipImages.Count != 0)
            {
                // Replays images already held by the service as "added" items so the list starts
                // populated. This must come after ClipImages is created, because the handler
                // copies and clears it.
                OnClipImagesCollectionChanged(null, new CollectionChangedArgs<ClipImageSource>(null, clipService.ClipImages.ToList()));
            }

            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            scanImage.ImageAreaContentChanged += this.OnScanImageImageAreaContentChanged;
            scanImage.ActiveVisualChanged += this.OnScanImageActiveVisualChanged;
            this._singleColumnWidth = scanImage.LayoutSchema.LeftColumnWidth;
            // The largest whole number of columns that fits in half the main monitor. Example:
            // width 1920 and column 200 give 1920/2/200 = 4.8, truncated to 4, so the result is
            // 800.
            this._extendedWidth = (int)(scanImage.LayoutSchema.MainMonitorWidth / 2d / this._singleColumnWidth) * this._singleColumnWidth;

            // The panel starts collapsed to one column.
            this.MaxWidth = this._singleColumnWidth;

            // int.Parse throws if the configured value is not an integer.
            QuantityContainedPerColumn = int.Parse(ResourceManager.AppSettings("ClipImage", "QuantityPerColumn", "10"));

            var delayMs = int.Parse(ResourceManager.AppSettings("Functions", "HideCursorAfterLeaveClipboard", "1000"));
            // After delayMs the action runs HideCursorOnMouseLeave on the main dispatcher at
            // Background priority; OnBeginHideCursor and OnCancelHideCursor add and remove the
            // input hook.
            this._hideCursorDelayAction = new ExtendedDelayAction(delayMs, DispatcherPriority.Background, this.HideCursorOnMouseLeave, ServiceManager.MainDispatcher, this.OnBeginHideCursor, this.OnCancelHideCursor);
        }

        private void OnScanImageActiveVisualChanged(object sender, EventArgs e)
        {
            UpdateImageSelection(this.ClipImages);
        }

        private void OnClipImgCheckInvalid(object sender, ClipImgEventArgs e)
        {
            if (e.ClipImage != null)
            {
                var clipimage = e.ClipImage;

                foreach (var other in this.ClipImages)
                {
                    // Selection follows ImageId equality, so every image with the reported id
                    // becomes selected and all others are cleared. A null ClipImage changes
                    // nothing.
                    other.IsSelected = other.ClipImage.ImageId == clipimage.ImageId;
                }

                ResetClipPlayBtnState();
            }
        }

        private void OnPlayNextClipCommandExcute(object obj)
        {
            PlayNextClip();
        }

        private void OnPlayPreviousClipCommandExcute(object obj)
        {
            PlayPreviousClip();
        }

        private void PlayNextClip()
        {
            // Example: with 3 clips and index 1 selected, index 2 is shown. With nothing selected
            // (-1), -1 < 2, so index 0 is shown. Passing false keeps SelectClipImage from running
            // mouse-leave logic.
            if (ClipImages.Count > 0 && SelectedClipIndex < ClipImages.Count - 1)
            {
                this.SelectClipImage(ClipImages[SelectedClipIndex + 1], false);
            }
        }

        private void PlayPreviousClip()
        {
            // With nothing selected, -1 > 0 is false, so there is no "previous" to start from.
            if (ClipImages.Count > 0 && SelectedClipIndex > 0)
            {
                this.SelectClipImage(ClipImages[SelectedClipIndex - 1], false);
            }
        }

        private bool OnPlayNextClipCommandCanExcute(object arg)
        {
            // For an empty list this is -1 < -1, which is false. For a non-empty list with nothing
            // selected it is true, matching PlayNextClip starting at index 0.
            return SelectedClipIndex < ClipImages.Count - 1;
        }

        private bool OnPlayPreviousClipCommandCanExcute(object arg)
        {
            return ClipImages.Count > 0 && SelectedClipIndex > 0;
        }

        private void CursorServiceOnCursorStateChanged(object sender, EventArgs e)
        {
            // Any cursor state change drops a pending delayed action; hiding the cursor also
            // collapses the panel.
            this._hideCursorDelayAction.Cancel();

            var svc = (ICursorService)sender;
            if (!svc.ShowCursor)
            {
                this.MaxWidth = this._singleColumnWidth;
            }
        }

        /// <summary>
        /// Runs only over the given images, so callers that pass just the new items leave existing
        /// items' selection and indicators untouched. The active replay visual decides selection.
        /// The area indicators of the visuals showing each image are handed to
        /// UpdatePositionIndicate.
        /// </summary>
        private void UpdateImageSelection(IEnumerable<ClipImageViewModel> images)
        {
            var clipService = ServiceManager.Instance.GetService<IClipboardService>();
            var areaIndicatorList = new List<ReferenceAreaEnum>();

            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var probeLogicImage = probeManager.ScanImage;

            // Materialised as a List because matched visuals are removed while iterating images
            // and FindAll is needed below.
            var replayVisuals = probeLogicImage.CurrentVisuals.Values.OfType<IReplayVisual>().Where(visual => !string.IsNullOrEmpty(visual.ClipImageId)).ToList();
            var actived = replayVisuals.FirstOrDefault(x => x.Active);

            foreach (var image in images)
            {
                // With no active replay visual nothing is selected. ForceNotifySelectionChange is
                // only called when the service is not mid-display.
                if (actived == null)
                {
                    image.IsSelected = false;
                    if (!clipService.IsDisplayingClipImage)
                    {
                        image.ForceNotifySelectionChange();
                    }
                }
                else
                {
                    image.IsSelected = actived.ClipImageId == image.ImageId;
                }
                // One list instance is reused and cleared per image. When DisplayFormat is
                // NoDisplay it stays empty, which clears the image's indicators.
                areaIndicatorList.Clear();
                if (probeLogicImage.DisplayFormat != MultiDisplayFormatEnum.NoDisplay)
                {
                    if (replayVisuals.Count > 0)
                    {
                        var vs = replayVisuals.FindAll(visual => visual.ClipImageId == image.ImageId);
                        foreach (var v in vs)
                        {
                            // Removing a matched visual means it is credited to at most one image,
                            // even when several images share its id.
                            replayVisuals.Remove(v);
                            areaIndicatorList.Add(v.AreaIndicator);
                        }
                    }
                }

                image.UpdatePositionIndicate(areaIndicatorList);
            }

            ResetClipPlayBtnState();
        }

        private void OnScanImageImageAreaContentChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            UpdateImageSelection(this.ClipImages);
        }

        /// <summary>
        /// 每次剪贴图集合有变化都会执行
        /// </summary>
        private void OnClipImagesCollectionChanged(object sender, CollectionChangedArgs<ClipImageSource> e)
        {
            // Work on a copy and swap it in with Clear+AddRange, so ClipImages is only touched
            // after removals, additions and sorting are done. Removed view models are disposed
            // here.
            var clipImages = ClipImages.ToList();
            //remove首先
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                foreach (var clip in e.RemovedItems)
                {
                    var item = clipImages.FirstOrDefault(x => x.ImageId == clip.ImageId);
                    if (item != null)
                    {
                        clipImages.Remove(item);
                        item.Dispose();
                    }
                }
            }

            // Only freshly created view models are collected here; they are the ones passed to
            // UpdateImageSelection below.
            var newClipImages = new List<ClipImageViewModel>();
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                foreach (var clip in e.AddedItems)
                {
                    IImageType imageType = ImageTypes.GetType(clip.ImageType);

                    // Self-replaying image types are never shown on the clipboard.
                    if (imageType is ISelfReplayImageType)
                        continue;

                    var vm = new ClipImageViewModel(clip);
                    clipImages.Add(vm);
                    newClipImages.Add(vm);
                }
            }

            //按照展示时间先后排序
            var newClipImagesInOrder = clipImages.OrderBy(clip => clip.ClipImage.TimeStamp).ToList();

            ClipImages.Clear();
            ClipImages.AddRange(newClipImagesInOrder);

            //很重要:便利状态
            this.UpdateImageSelection(newClipImages);

            // IsShowClipBoard and IsShowPlayButton are computed from the count, so their change
            // must be announced explicitly.
            this.RaisePropertyChanged(() => this.IsShowClipBoard);
            this.RaisePropertyChanged(() => this.IsShowPlayButton);

            this.ResetClipPlayBtnState();
        }

        private void ResetClipPlayBtnState()
        {
            // When the list is empty no CanExecuteChanged is raised, so the command states are
            // left as they were.
            if (this.IsShowPlayButton)
            {
                this.PlayNextClipCommand.RaiseCanExecuteChanged();
                this.PlayPreviousClipCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Event handler

        /// <summary>
        /// 当选择的时候
        /// </summary>
        public void SelectClipImage(ClipImageViewModel image, bool fromTouch = false)
        {
            var clipService = ServiceManager.Instance.GetService<IClipboardService>();

            // Ignored while the service is already displaying a clip image, so selection cannot
            // interrupt an ongoing display.
            if (clipService.IsDisplayingClipImage) return;

            try
            {
                using (new AuditTrial("Select image {0} on clipboard", image.ClipImage.ToString()))
                {
                    clipService.DisplayClipImage(image.ClipImage);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to replay clipimage, details:{0}.", ex);
            }
            finally
            {
                this._canStartChoosingFrame = true;
                if (fromTouch)
                {
                    // A touch selection runs the mouse-leave logic at once. The null argument
                    // bypasses the IsMouseOver test and forces the panel to collapse.
                    this.OnMouseLeaveCommandExecute(null);
                }
            }
        }

        /// <summary>
        /// 鼠标离开时执行
        /// </summary>
        private void OnMouseLeaveCommandExecute(object e)
        {
            var cs = ServiceManager.Instance.GetService<IClipboardService>();
            // Does nothing while a clip image is being displayed.
            if (cs.IsDisplayingClipImage)
                return;

            bool inThreeDView = false;
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = probeManager.ScanImage;
            if (scanImage == null) return;

            var visual = scanImage.ActiveVisual;
            var threeDMode = visual.ActiveMode as IThreeD;
            if (threeDMode != null)
            {
                // These states count as a 3D view: the trackball is re-enabled, and frame choosing
                // is blocked below.
                if (threeDMode.FourDState == ThreeDModeStates.FreeView
                    || threeDMode.FourDState == ThreeDModeStates.MagicCut
                    || threeDMode.FourDState == ThreeDModeStates.Vocal
                    || threeDMode.FourDState == FourDModeStates.Render34DLoaded
                    || threeDMode.FourDState == SticModeStates.RenderStic)
                {
                    inThreeDView = true;

                    var function = visual.SupportedFunctions.TryGetItem("Tissue4DFunction") as Alsaren.Models.Base.Functions.ITissue4DFunction;
                    if (function != null)
                    {
                        function.EnableTrackballOperation = true;
                    }
                }
            }
            var uiSvc = ServiceManager.Instance.GetService<IUiService>();
            // Frame choosing survives only if it was armed, the touch panel root is the top UI and
            // no 3D view is active.
            _canStartChoosingFrame = _canStartChoosingFrame && uiSvc.Top == uiSvc.TouchPanelRoot && !inThreeDView;

            try
            {
                var selectedItem = ClipImages.FirstOrDefault(x => x.IsSelected);
                // The delayed action starts only when a clip is selected and frame choosing is
                // armed. The call must also be programmatic (null) or the mouse must still be over
                // the main window. Starting it consumes the flag.
                if (selectedItem != null && _canStartChoosingFrame
                    && (e == null || Application.Current.MainWindow.IsMouseOver))
                {
                    this._hideCursorDelayAction.BeginInvoke();
                    _canStartChoosingFrame = false;
                }

                // The panel stays wide only for a real leave event (e != null) while the cursor is
                // shown and the mouse is outside the main window. Every other case collapses it.
                if (!(e != null && _cursorService.ShowCursor) ||
                    Application.Current.MainWindow.IsMouseOver)
                {
                    this.MaxWidth = this._singleColumnWidth;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ClipbpardViewModel.OnMouseLeave. ex:{0}", ex);
            }
        }

        /// <summary>
        /// 鼠标进入时执行
        /// </summary>
        private void OnMouseEnterCommandExecute(object e)
        {
            // Re-entering cancels a pending delayed action.
            this._hideCursorDelayAction.Cancel();
            if (this._cursorService.ShowCursor)
            {
                this.MaxWidth = this._extendedWidth;
            }
        }

        private void HideCursorOnMouseLeave()
        {
            // The delay class clears its pending flag on execution without calling the cancel
            // hook, so the input hook has to be removed here by hand.
            this.OnCancelHideCursor();
            if (this._cursorService.ShowCursor)
            {
                IClipboardService clipSvc = ServiceManager.Instance.GetService<IClipboardService>();
                clipSvc.ManipulateCineloopImage();
            }
        }

        private void OnBeginHideCursor()
        {
            // ExtendedDelayAction calls this only when going from idle to pending, so the handler
            // is attached once per pending period.
            InputManager.Current.PostProcessInput += this.OnPostProcessInput;
        }

        private void OnCancelHideCursor()
        {
            InputManager.Current.PostProcessInput -= this.OnPostProcessInput;
        }

        private void OnPostProcessInput(object sender, ProcessInputEventArgs e)
        {
            // While the action is pending, every mouse input calls BeginInvoke again. The begin
            // hook does not run again because IsBeginInvoking is already true.
            if (_hideCursorDelayAction.IsBeginInvoking && e.StagingItem != null && e.StagingItem.Input is MouseEventArgs)
            {
                _hideCursorDelayAction.BeginInvoke();
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// 判断点击的元素是否位于剪贴簿的图像上
        /// </summary>
        private bool ClickOnClipboard(DependencyObject child)
        {
            // Walks from the clicked element up the visual tree, returning true at the first
            // FrameworkElement whose DataContext is a ClipImageViewModel. A null child returns
            // false. VisualTreeHelper.GetParent throws for objects that are neither Visual nor
            // Visual3D; that is logged and ends the walk with false.
            DependencyObject parent = child;

            while (parent != null)
            {
                //剪贴图像的DataContext为ClipImageViewModel
                var element = parent as FrameworkElement;
                if (element != null)
                {
                    var context = element.DataContext as ClipImageViewModel;
                    if (context != null)
                    {
                        return true;
                    }
                }

                try
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("VisualTreeHelper.GetParent error:parent {0} - {1}", parent.GetType(), ex.Message);
                    break;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Tracks whether an invocation is pending. The begin hook fires only on the
        /// idle-to-pending transition, and the cancel hook only when something was pending.
        /// Execution just clears the flag.
        /// </summary>
        private class ExtendedDelayAction : DelayAction
        {
            private readonly Action _onBeginInvoking;
            private readonly Action _onCancel;

            public bool IsBeginInvoking { get; private set; }

            public ExtendedDelayAction(int delayAsMs, DispatcherPriority priority, Action action, Dispatcher dispatcher,
                Action onBeginInvoking, Action onCancel)
                : base(delayAsMs, priority, action, dispatcher)
            {
                this._onBeginInvoking = onBeginInvoking;
                this._onCancel = onCancel;
            }

            protected override void OnBeginInvoking()
            {
                if (_onBeginInvoking != null && !IsBeginInvoking)
                {
                    _onBeginInvoking();
                }
                IsBeginInvoking = true;
            }

            protected override void OnCancel()
            {
                if (_onCancel != null && IsBeginInvoking)
                {
                    _onCancel();
                }
                IsBeginInvoking = false;
            }

            protected override void OnExecuteAction()
            {
                IsBeginInvoking = false;
            }
        }
    }
}
