/*
 * Backs a movable tutorial overlay window. It listens to the tutorials service for zoom, status,
 * material-type and material changes and turns them into a size, a visibility flag and a replay
 * image for the view. Visibility needs both the ShowTutorialControlPanel setting and a running
 * tutorial, and it is recomputed when either changes. Update picks material of the service's
 * current type and prefers a video over a picture. Dragging is a three-command sequence: MoveDown
 * records the press point and the margin, Move offsets the margin by the drag vector while
 * enabled, and MoveUp ends it.
 */
namespace Alsaren.Modules.TouchPanelModule.Tutorials
{
    using Alsaren.Infrastructure.ViewModels;
    using System.Linq;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Utilities;
    using System.Windows;
    using Alsaren.Mode.Interfaces.Tutorials;
    using System;
    using Alsaren.Services.SystemServices;
    using Alsaren.Models.Base.Parameters;

    using Alsaren.Infrastructure;
    using System.IO;
    using Alsaren.Infrastructure.Commands;
    using System.Windows.Input;
    using System.Windows.Media;

    public class TutorialWindowVm : ViewModel
    {
        double _width;
        double _height;
        private ITutorialsService _tutorialsService;
        private IReplayImage _replayImage;
        /// <summary>
        /// Current window offset. Margin has only a getter, so this changes only in OnExecuteMove,
        /// which raises the notification itself.
        /// </summary>
        private Thickness _margin;
        private bool _enableMove;
        /// <summary>
        /// Pointer position at press time, measured against the parent of the pressed element.
        /// OnExecuteMove subtracts it to get the drag vector.
        /// </summary>
        private Point _poitBackup;
        /// <summary>
        /// Margin snapshot taken at press time. Each move sets the margin to this snapshot plus the
        /// total drag vector, so repeated Move events do not stack their offsets.
        /// </summary>
        private Thickness _thickness;

        public double Width
        {
            get { return _width; }
            set
            {
                // Differences below 1E-6 count as equal, so a zoom event that repeats the same
                // size raises no PropertyChanged.
                if (!NumericTools.AlmostEquals(_width, value, 1E-6))
                {
                    _width = value;
                    RaisePropertyChanged(() => Width);
                }
            }
        }

        public IReplayImage ReplayImage
        {
            get { return _replayImage; }
            private set
            {
                if (!ReferenceEquals(_replayImage, value))
                {
                    _replayImage = value;
                    RaisePropertyChanged(() => ReplayImage);
                }
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                if (!NumericTools.AlmostEquals(_height, value, 1E-6))
                {
                    _height = value;
                    RaisePropertyChanged(() => Height);
                }
            }
        }

        #region MoveWindow function command
        public ButtonCommand MoveDownCommand { get; private set; }
        public ButtonCommand MoveUpCommand { get; private set; }

        public ButtonCommand MoveCommand { get; private set; }

        public Thickness Margin
        {
            get { return _margin; }
        }

        #endregion

        /// <summary>
        /// Starts hidden at 400x400. Without a tutorials service it returns before subscribing to
        /// anything and before the three move commands are created.
        /// </summary>
        public TutorialWindowVm()
        {
            _width = 400.0;
            _height = 400.0;
            IsVisible = false;

            _tutorialsService = ServiceManager.Instance.GetService<ITutorialsService>();
            if (_tutorialsService == null)
                return;
            _tutorialsService.ZoomChanged += TutorialServiceOnZoomChanged;
            _tutorialsService.ServiceStatusChanged += TutorialServiceOnServiceStatusChanged;
            _tutorialsService.TutorialMeterialTypeChanged += TutorialsServiceOnTutorialMaterialTypeChanged;
            _tutorialsService.TutorialMaterialChanged += TutorialsServiceOnTutorialMaterialChanged;

            // Direct calls bring the state in line with the service. The zoom handler ignores null
            // args, so the 400x400 default stays until a real ZoomChanged arrives. The status
            // handler sets visibility and loads the current material if a tutorial is already
            // running.
            TutorialServiceOnZoomChanged(null, null);
            TutorialServiceOnServiceStatusChanged(null, null);

            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var parameter = systemSettingManager.Parameters["ShowTutorialControlPanel"] as BoolParameter;
            if (parameter != null)
            {
                parameter.ValueChanged += OnUpdateState;
            }

            MoveDownCommand = new ButtonCommand("MoveDownCommand", OnExecuteMoveDown);
            MoveCommand = new ButtonCommand("MoveCommnad", OnExecuteMove);
            MoveUpCommand = new ButtonCommand("MoveUpCommand", OnExecuteMoveUp);

            // Applies the setting and tutorial state once now; later setting changes arrive
            // through the ValueChanged subscription.
            OnUpdateState(this, EventArgs.Empty);
            _margin = new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Dragging is enabled even when obj is not a MouseButtonEventArgs. In that case the
        /// earlier press point and margin snapshot are reused by later moves.
        /// </summary>
        private void OnExecuteMoveDown(object obj)
        {
            _enableMove = true;
            var mouseargs = obj as MouseButtonEventArgs;
            if (mouseargs != null)
            {
                var sourceElement = mouseargs.Source as DependencyObject;
                if (sourceElement != null)
                {
                    var element = VisualTreeHelper.GetParent(sourceElement);
                    _poitBackup = mouseargs.GetPosition(element as IInputElement);
                    _thickness = _margin;
                }
            }
        }

        private void OnExecuteMoveUp(object obj)
        {
            _enableMove = false;
        }

        /// <summary>
        /// Example: pressed at (100, 50) with margin Left 20, Top 10; moving to (130, 55) with the
        /// left button held gives vector (30, 5). Once past the drag-distance test, the margin
        /// becomes Left 50, Top 15.
        /// </summary>
        private void OnExecuteMove(object obj)
        {
            if (_enableMove)
            {
                var mouseargs = obj as MouseEventArgs;
                if (mouseargs != null)
                {
                    var sourceElement = mouseargs.Source as DependencyObject;
                    if (sourceElement != null)
                    {
                        var element = VisualTreeHelper.GetParent(sourceElement);
                        var point = mouseargs.GetPosition(element as IInputElement);

                        var vector = point - _poitBackup;
                        if ((mouseargs.LeftButton == MouseButtonState.Pressed &&
                            Math.Abs(vector.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                            Math.Abs(vector.Y) > SystemParameters.MinimumVerticalDragDistance)
                        {
                            //不能直接使用point的值，固定值回使用控件在输入面板中的位置，所以使用相对位置
                            _margin.Left = _thickness.Left + vector.X;
                            _margin.Top = _thickness.Top + vector.Y;
                            RaisePropertyChanged(() => Margin);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Visible and enabled only if the ShowTutorialControlPanel parameter is a BoolParameter,
        /// its value is true, and the service reports a running tutorial. A missing or non-bool
        /// parameter hides the window.
        /// </summary>
        void OnUpdateState(object sender, EventArgs e)
        {
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();

            var value = systemSettingManager.Parameters["ShowTutorialControlPanel"] as BoolParameter;

            IsVisible = IsEnabled = value != null && value.Value && _tutorialsService.IsTutorialing;
        }

        /// <summary>
        /// Takes the first video and the first picture whose material type matches the service's
        /// current type. A video wins whenever one exists, and if its file is missing the image is
        /// cleared with no fallback to the picture. If neither media type matches, ReplayImage
        /// keeps its previous value.
        /// </summary>
        private void Update()
        {
            var type = _tutorialsService.TutorialMeterialType;
            var applicationTutorialMaterial = _tutorialsService.ApplicationTutorialMaterial;
            if (applicationTutorialMaterial != null)
            {
                var video = applicationTutorialMaterial.Materials.FirstOrDefault(x => x.MediaType == TutorialMeterialMediaEnum.Video && x.MeterialType == type);
                var picture = applicationTutorialMaterial.Materials.FirstOrDefault(x => x.MediaType == TutorialMeterialMediaEnum.Picture && x.MeterialType == type);

                if (video != null)
                {
                    if (File.Exists(video.SourceFile))
                    {
                        ReplayImage = new MultimediaReplayImage(video.SourceFile);
                    }
                    else
                    {
                        ReplayImage = null;
                    }
                }
                else if (picture != null)
                {
                    if (File.Exists(picture.SourceFile))
                    {
                        var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                        bitmapImage.BeginInit();
                        // RelativeOrAbsolute lets SourceFile be a relative path as well as a full
                        // one.
                        bitmapImage.UriSource = new Uri(picture.SourceFile, UriKind.RelativeOrAbsolute);
                        bitmapImage.EndInit();
                        ReplayImage = new StaticReplayImage(bitmapImage);
                    }
                    else
                    {
                        ReplayImage = null;
                    }
                }
            }
            else
            {
                ReplayImage = null;
            }
        }
   
        private void TutorialsServiceOnTutorialMaterialTypeChanged(object sender, EventArgs e)
        {
            Update();
        }
        /// <summary>
        /// Visibility is refreshed first. When the tutorial has stopped, the replay image is
        /// dropped; when it is running, the current material is loaded.
        /// </summary>
        private void TutorialServiceOnServiceStatusChanged(object sender, EventArgs e)
        {
            var isVisible = _tutorialsService.IsTutorialing;
            OnUpdateState(this, EventArgs.Empty);
            if (!isVisible)
            {
                ReplayImage = null;
            }
            else
            {
                Update();
            }
        }

        /// <summary>
        /// Material changes are ignored while no tutorial runs; the status handler reloads the
        /// material when one starts.
        /// </summary>
        private void TutorialsServiceOnTutorialMaterialChanged(object sender, EventArgs eventArgs)
        {
            if (_tutorialsService.IsTutorialing)
            {
                Update();
            }
        }

        /// <summary>
        /// Null args come only from the constructor's direct call, so only real zoom events change
        /// the size.
        /// </summary>
        private void TutorialServiceOnZoomChanged(object sender, ZoomChangedEventArgs e)
        {
            if (e != null)
            {
                Height = e.Height;
                Width = e.Width;
            }
        }
    }
}
