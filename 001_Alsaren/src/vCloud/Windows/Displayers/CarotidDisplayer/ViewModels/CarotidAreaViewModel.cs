/*
 * Drives the carotid measure canvas. It turns measure bitmaps published by the carotid model
 * adjust manager into a bindable BitmapSource, fits the displayed size to the canvas, and reports
 * the native image size to CarotidMeasureManager. It also forwards mouse move, press and release
 * inside the image region to CarotidMeasureManager.MoveActionChanged. The hit-test region is
 * copied from CarotidMeasureManager.RegionRect whenever that manager raises ImageSizeChanged.
 * Leaving the region brings back the system cursor and deactivates the cross guider; entering it
 * does the reverse.
 */
using Alsaren.Infrastructure.DataTypes;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Comment;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Results;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    public class CarotidAreaViewModel : CanvasBaseViewModel
    {
        /// <summary>
        /// Source of ImageParameterChanged; only Carotid3DMeasureImagesArg payloads are used.
        /// </summary>
        private readonly ICarotidModelAdjustManager _imageAdjusterManager;
        /// <summary>
        /// Provides MainDispatcher, which is used to run image updates on the UI thread.
        /// </summary>
        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// 图像位置数值
        /// </summary>
        private IntRect _regionRect;

        /// <summary>
        /// 颈动脉测量十字架
        /// </summary>
        public CrossGuiderShapeViewModel CrossGuiderViewModel { get; }

        /// <summary>
        /// 颈动脉测量区域 (test展示)
        /// </summary>
        public MeasureCarotidAreaViewModel MeasureAreaViewModel { get; }

        /// <summary>
        /// 注释测量区域
        /// </summary>
        public AnnotationCarotidAreaViewModel AnnotationAreaViewModel { get; }

        /// <summary>
        /// 测量结果区域 （test展示）
        /// </summary>
        public CarotidResultWindowViewModel CarotidResultsViewModel { get; }

        /// <summary>
        /// Backs ShowSystemCursor; MousePointIsValid keeps it opposite to
        /// CrossGuiderViewModel.IsActive.
        /// </summary>
        private bool _showSystemCursor;

        #region Command
        /// <summary>
        /// 经过
        /// </summary>
        public bool ShowSystemCursor
        {
            get => _showSystemCursor;
            set
            {
                _showSystemCursor = value;
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                OnPropertyChanged(() => ShowSystemCursor);
            }
        }

        /// <summary>
        /// Reference element for GetPosition, so all positions are measured relative to it. The
        /// view must set it before any mouse command runs.
        /// </summary>
        public IInputElement Element { get; set; }

        /// <summary>
        /// Each of the three mouse commands expects a MouseEventArgs as its parameter and casts to
        /// it without checking.
        /// </summary>
        public ButtonCommand PreviewMouseMoveCommand { get; }
        public ButtonCommand PreviewMouseDownCommand { get; }
        public ButtonCommand PreviewMouseUpCommand { get; }
        #endregion

        /// <summary>
        /// Replaced on the UI thread each time a measure bitmap arrives; the change is announced by
        /// name after the assignment.
        /// </summary>
        public BitmapSource MeasureBitmapSource {
            get;
            private set;
        }

        public CarotidAreaViewModel()
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _imageAdjusterManager = AppManager.Instance.GetManager<ICarotidModelAdjustManager>();
            _imageAdjusterManager.ImageParameterChanged += OnImageParameterChanged;

            PreviewMouseMoveCommand = new ButtonCommand(OnPreviewMouseMoveCommandExecute, "PreviewMouseMove");
            PreviewMouseUpCommand = new ButtonCommand(OnPreviewMouseUpCommandExecute, "PreviewMouseUp");
            PreviewMouseDownCommand = new ButtonCommand(OnPreviewMouseDownCommandExecute, "PreviewMouseDown");

            ShowSystemCursor = true;
            CrossGuiderViewModel = new CrossGuiderShapeViewModel
            {
                IsActive = true
            };
            MeasureAreaViewModel = new MeasureCarotidAreaViewModel();
            AnnotationAreaViewModel = new AnnotationCarotidAreaViewModel();

            CarotidResultsViewModel = new CarotidResultWindowViewModel();

            // The hit-test region stays at its initial value until CarotidMeasureManager raises
            // ImageSizeChanged with a non-null RegionRect.
            CarotidMeasureManager.ImageSizeChanged += OnCarotidMeasureManagerImageSizeChanged;
        }


        /// <summary>
        /// 当调图参数改变时 重新赋值
        /// </summary>
        private void OnImageParameterChanged(object sender, Carotid3DImagesArgBase e)
        {
            if (e is Carotid3DMeasureImagesArg arg)
            {
                // Invoke blocks the calling thread until the UI thread has applied the update.
                // This way the display sizes and BitmapSource are set on the dispatcher thread,
                // whichever thread raises the event.
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    // A null bitmap leaves the display size, image size and BitmapSource
                    // unchanged.
                    if (arg.MeasureBitmap != null)
                    {
                        // If either side reaches the canvas size, both display sides take the
                        // canvas size; otherwise the bitmap keeps its own size. Example: a canvas
                        // of 800x600 and a bitmap of 1024x500 give 800x600 because 1024 >= 800,
                        // while a 400x300 bitmap stays 400x300. ImageSize below always receives
                        // the native bitmap size, not the display size.
                        if (arg.MeasureBitmap.Width >= Width ||
                            arg.MeasureBitmap.Height >= Height)
                        {
                            DisplayImageWidth = Width;
                            DisplayImageHeight = Height;
                        }
                        else
                        {
                            DisplayImageWidth = arg.MeasureBitmap.Width;
                            DisplayImageHeight = arg.MeasureBitmap.Height;
                        }
                        //图像区域大小数据传送
                        CarotidMeasureManager.ImageSize = new IntSize
                        {
                            Width = arg.MeasureBitmap.Width,
                            Height = arg.MeasureBitmap.Height,
                        };
                        MeasureBitmapSource = arg.MeasureBitmap.ToBitmapSource();
                        OnPropertyChanged(nameof(MeasureBitmapSource));
                    }
                });
            }
        }
        private bool MousePointIsValid(Point point)
        {
            // Bounds are inclusive on all four sides. Example: a region with X=10, Y=20,
            // Width=100, Height=50 accepts X from 10 to 110 and Y from 20 to 70; the point (111,
            // 30) is rejected.
            if (point.X >= _regionRect.X &&
                point.Y >= _regionRect.Y &&
                point.X <= _regionRect.Width + _regionRect.X &&
                point.Y <= _regionRect.Height + _regionRect.Y)
            {
                // Only the first point after entering the region flips the cursor state, so
                // further moves inside the region do not raise PropertyChanged for
                // ShowSystemCursor again.
                if (ShowSystemCursor)
                {
                    ShowSystemCursor = false;
                    CrossGuiderViewModel.IsActive = true;
                }
                return true;
            }
            // Outside the region, both values are reassigned on every call.
            ShowSystemCursor = true;
            CrossGuiderViewModel.IsActive = false;
            return false;
        }

        /// <summary>
        ///     鼠标移动时
        /// </summary>
        /// <param name="obj">值</param>
        private void OnPreviewMouseMoveCommandExecute(object obj)
        {
            // Points outside the image region are dropped here and never reach the measure
            // manager.
            Point point = ((MouseEventArgs)obj).GetPosition(Element);
            if (MousePointIsValid(point))
            {
                CarotidMeasureManager.MoveActionChanged(new MouseActionArgs(MouseActionEnum.Move, new MeasureCarotidPoint(point.X, point.Y)));
            }
        }

        /// <summary>
        ///     鼠标左键按下
        /// </summary>
        /// <param name="obj">值</param>
        private void OnPreviewMouseDownCommandExecute(object obj)
        {
            // Press and release go through the same region check, so a release outside the region
            // is not forwarded even if the press was inside.
            Point point = ((MouseEventArgs)obj).GetPosition(Element);
            if (MousePointIsValid(point))
            {
                CarotidMeasureManager.MoveActionChanged(new MouseActionArgs(MouseActionEnum.Pressed, new MeasureCarotidPoint(point.X, point.Y)));
            }
        }

        /// <summary>
        ///     鼠标左键松手
        /// </summary>
        /// <param name="obj">值</param>
        private void OnPreviewMouseUpCommandExecute(object obj)
        {
            Point point = ((MouseEventArgs)obj).GetPosition(Element);
            if (MousePointIsValid(point))
            {
                CarotidMeasureManager.MoveActionChanged(new MouseActionArgs(MouseActionEnum.Released, new MeasureCarotidPoint(point.X, point.Y)));
            }
        }

        /// <summary>
        /// 当测量管理器的图像尺寸赋值时 调整区域的大小
        /// </summary>
        private void OnCarotidMeasureManagerImageSizeChanged(object sender, System.EventArgs e)
        {
            // A null RegionRect keeps the previous region.
            if (CarotidMeasureManager.RegionRect != null)
            {
                _regionRect = (IntRect)CarotidMeasureManager.RegionRect;
            }
        }

        /// <summary>
        /// Unsubscribes from both manager events before disposing the annotation area and then lets
        /// the base class finish. Without this, those events would still reach this instance after
        /// disposal.
        /// </summary>
        protected override void DoDispose()
        {
            _imageAdjusterManager.ImageParameterChanged -= OnImageParameterChanged;
            CarotidMeasureManager.ImageSizeChanged -= OnCarotidMeasureManagerImageSizeChanged;
            AnnotationAreaViewModel.Dispose();
            base.DoDispose();
        }
    }
}
