/*
 * Places a body pattern overlay over a scan image's visual control, in one of two ways. When
 * CustomizedLocation holds a real point, the template part PART_FreeLocationContent is moved on a
 * canvas to that fraction of the primary tissue area and clamped to the visual control's edges.
 * Otherwise PART_DefaultLocationContent takes its Margin from the ImageBottomRight binding through
 * ToMarginConverter. OnLoaded finds the ancestor controls and the primary tissue area that both
 * paths read, so positioning can do nothing until it has run. Size, coordinate and scale changes
 * re-run positioning, and in screenshot display the content in use is handed to the highlighted
 * screen body pattern.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.Modules.BodyPatternModule.View;
using Alsaren.Modules.BodyPatternModule;
using Alsaren.Modules.RenderModule.View.Containers.MainMonitor;
using Alsaren.Models.Base.Visuals;
using Alsaren.Presentation.Shell.ClipboardModule;

namespace Alsaren.Presentation.Shell.BodyPatternModule
{
    /// <summary>
    /// Interaction logic for BodyPatternView.
    /// </summary>
    public sealed partial class BodyPatternView : UserControl
    {
        /// <summary>
        /// Turns the bound ImageBottomRight point into a margin for the default content; it reads
        /// this view's private fields, so its result depends on what OnLoaded found.
        /// </summary>
        private readonly ToMarginConverter _converter;

        /// <summary>
        /// Nearest VisualControlBase ancestor, found in OnLoaded; every position is computed in its
        /// coordinate space and clamped to its size.
        /// </summary>
        private VisualControlBase _visualControl;
        /// <summary>
        /// Looked up again on each free-location update, as the ScanImageControl above the visual
        /// control.
        /// </summary>
        private ScanImageControlBase _scanImageControl;
        /// <summary>
        /// Control rendering the primary tissue area; it stays null if that area was hidden at
        /// load, and then both placement paths skip their work.
        /// </summary>
        private VisualAreaControlBase _visualAreaControl;
        /// <summary>
        /// First CineProgressbar found near the screenshot control; the margin converter keeps
        /// default content to the left of it.
        /// </summary>
        private CineProgressbar _progressbar;
        /// <summary>
        /// Template part PART_FreeLocationContent, placed with Canvas.SetTop and SetLeft when a
        /// customized location is set.
        /// </summary>
        private FrameworkElement _freeLocationContent;
        /// <summary>
        /// Template part PART_DefaultLocationContent, placed by its Margin binding when no
        /// customized location is set.
        /// </summary>
        private FrameworkElement _defaultLocationContent;
        private VisualAreaViewModel _primaryTissueAreaViewModel;
        /// <summary>
        /// Watches the attached ScanImageControlBase.Scale value on this view; its handlers are
        /// removed on unload.
        /// </summary>
        private readonly PropertyChangeNotifier _propertyChangeNotifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="BodyPatternView" /> class.
        /// </summary>
        public BodyPatternView()
        {
            InitializeComponent();

            _propertyChangeNotifier = new PropertyChangeNotifier(this);
            _converter = new ToMarginConverter(this);

            // Ancestor lookups need the visual tree, so they wait for Loaded; Unloaded drops the
            // subscriptions made there.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #region DependencyProperties
        /// <summary>
        /// Sentinel meaning no customized location; comparing against it selects default placement.
        /// </summary>
        public static readonly Point InvalidLocation = BodyPattern.InvalidLocation;

        /// <summary>
        /// Identifies the <see cref="MarkImage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkImageProperty =
            DependencyProperty.Register("MarkImage", typeof(ImageSource), typeof(BodyPatternView),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="BodyPatternImage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BodyPatternImageProperty =
            DependencyProperty.Register("BodyPatternImage", typeof(ImageSource), typeof(BodyPatternView),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="MarkAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkAngleProperty =
            DependencyProperty.Register("MarkAngle", typeof(double), typeof(BodyPatternView),
                new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// Identifies the <see cref="MarkX"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkXProperty =
            DependencyProperty.Register("MarkX", typeof(double), typeof(BodyPatternView),
                new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// Identifies the <see cref="MarkY"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkYProperty =
            DependencyProperty.Register("MarkY", typeof(double), typeof(BodyPatternView),
                new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// Identifies the <see cref="CustomizedLocation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomizedLocationProperty =
            DependencyProperty.Register("CustomizedLocation", typeof(Point), typeof(BodyPatternView),
                new FrameworkPropertyMetadata(BodyPattern.InvalidLocation, OnCustomizedLocationPropertyChanged));

        /// <summary>
        /// Position as multipliers of the primary tissue area's rendered width and height, e.g.
        /// (0.5, 0.8) means halfway across and 80% down; the sentinel selects default placement,
        /// and each change re-runs positioning.
        /// </summary>
        public Point CustomizedLocation {
        get => (Point)GetValue(CustomizedLocationProperty);
        set => SetValue(CustomizedLocationProperty, value);
    }

        /// <summary>
        /// Identifies the <see cref="Version"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VersionProperty =
            DependencyProperty.Register("Version", typeof(int), typeof(BodyPatternView),
                new FrameworkPropertyMetadata(0));

        public ImageSource MarkImage
        {
            get => (ImageSource)GetValue(MarkImageProperty);
            set => SetValue(MarkImageProperty, value);
        }

        public ImageSource BodyPatternImage
        {
            get => (ImageSource)GetValue(BodyPatternImageProperty);
            set => SetValue(BodyPatternImageProperty, value);
        }

        public double MarkAngle
        {
            get => (double)GetValue(MarkAngleProperty);
            set => SetValue(MarkAngleProperty, value);
        }

        public double MarkX
        {
            get => (double)GetValue(MarkXProperty);
            set => SetValue(MarkXProperty, value);
        }

        public double MarkY
        {
            get => (double)GetValue(MarkYProperty);
            set => SetValue(MarkYProperty, value);
        }

        public int Version
        {
            get => (int)GetValue(VersionProperty);
            set => SetValue(VersionProperty, value);
        }
        #endregion

        private static void OnCustomizedLocationPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BodyPatternView view = (BodyPatternView)o;
            view.UpdateBodyPatternLocation();
        }

        /// <summary>
        /// Free placement computes canvas coordinates here; default placement only asks its Margin
        /// binding to re-evaluate.
        /// </summary>
        private void UpdateBodyPatternLocation() 
        {
            // Before loading, the ancestor controls are unknown; OnLoaded calls this again at its
            // end.
            if (!IsLoaded) return;
            if (CustomizedLocation != (Point)BodyPattern.InvalidLocation)
            {
                // Layout must already have produced non-zero sizes; otherwise nothing moves, and a
                // later SizeChanged retries.
                if (_freeLocationContent != null && _freeLocationContent.ActualWidth > 0 && _freeLocationContent.ActualHeight > 0 &&
                        _visualControl != null && _visualControl.ActualWidth > 0 && _visualControl.ActualHeight > 0 &&
                        _visualAreaControl != null && _visualAreaControl.RenderSize != new Size(0, 0))
                {
                    try
                    {
                        // Capped at 1 so the math matches the ScaleX that OnScaleChanged applies.
                        double scale = Math.Min(1, ScanImageControlBase.GetScale(this));

                        // Calculate position of bodymark by tissue origin and bodypattern image orgiin. 
                        var mappedRect = new Rect(_visualAreaControl.RenderSize);
                        // The rect starts at (0, 0), so scaling its size puts BottomRight at the
                        // fraction point: a 400x300 area with (0.5, 0.8) gives (200, 240) in area
                        // coordinates.
                        mappedRect.Scale(CustomizedLocation.X, CustomizedLocation.Y);
                        var transformer = _visualAreaControl.TransformToAncestor(_visualControl);
                        var transformedPoint = transformer.Transform(mappedRect.BottomRight);

                        // Adjust bodypattern align with bottom edge of visual control
                        // Before rendering body pattern content, its scale will be set to customized scale, so after rendering, 
                        // the bottom will move up from y to y - (s - 1) * height / 2
                        double wideTop = Math.Max((scale - 1) * _freeLocationContent.Height / 2, transformedPoint.Y - _freeLocationContent.Height / 2);
                        // The formulas treat the visible extent as running from top + (1 - s) * H
                        // / 2 to top + (1 + s) * H / 2, so the lower bound on wideTop lets the
                        // visible top reach 0. Example with s = 1, H = 100, point Y = 280 and
                        // control height 300: top 230, bottom 330, overlap 30, so top moves to
                        // 200.
                        double wideBottom = wideTop + (1 + scale) * _freeLocationContent.Height / 2;
                        var overlapHeight = wideBottom - _visualControl.ActualHeight;
                        if (overlapHeight > 0)
                        {
                            wideTop -= overlapHeight;
                        }
                        // Same centring and clamping horizontally; wideRight is recomputed after
                        // the shift because the relayout check below reads it.
                        double wideLeft = Math.Max((scale - 1) * _freeLocationContent.Width / 2, transformedPoint.X - _freeLocationContent.Width / 2);
                        double wideRight = wideLeft + (1 + scale) * _freeLocationContent.Width / 2;
                        overlapHeight = wideRight - _visualControl.ActualWidth;
                        if (overlapHeight > 0)
                        {
                            wideLeft -= overlapHeight;
                            wideRight = wideLeft + (1 + scale) * _freeLocationContent.Width / 2;
                        }
                        _scanImageControl = Utility.GetParentObject<ScanImageControl>(_visualControl);

                        if (_scanImageControl != null)
                        {
                            var viewModel = _scanImageControl.DataContext as ScanImageViewModel;
                            // With relayout, CoerciveOffset is an inset from both sides that the
                            // content must stay inside; the right edge is checked first and wins.
                            if (viewModel != null && viewModel.ImageRelayout)
                            {
                                if (wideRight > _visualControl.ActualWidth - viewModel.CoerciveOffset)
                                {
                                    wideLeft = _visualControl.ActualWidth - viewModel.CoerciveOffset - _freeLocationContent.ActualWidth * (1 + scale) / 2;
                                }
                                else if (wideLeft < viewModel.CoerciveOffset - (1 - scale) * _freeLocationContent.Width / 2)
                                {
                                    wideLeft = viewModel.CoerciveOffset - (1 - scale) * _freeLocationContent.Width / 2;
                                }
                            }
                        }
                        Canvas.SetTop(_freeLocationContent, wideTop);
                        Canvas.SetLeft(_freeLocationContent, wideLeft);
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged, and the content keeps its previous canvas position.
                        Logger.WriteLineError("UpdateBodyPatternLocation, ex:{0}.", ex);
                    }
                }
            }
            else
            {
                if (_defaultLocationContent != null)
                {
                    // Re-evaluating the binding makes the converter recompute the margin from
                    // current layout.
                    UpdateMarginBinding();
                }
            }
        }

        /// <summary>
        /// Runs each time a template is applied: the SizeChanged handler moves from the old free
        /// part to the new one, so discarded parts stop triggering updates.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_freeLocationContent != null)
            {
                _freeLocationContent.SizeChanged -= OnControlSizeChanged;
            }
            _freeLocationContent = GetTemplateChild("PART_FreeLocationContent") as FrameworkElement;
            _defaultLocationContent = GetTemplateChild("PART_DefaultLocationContent") as FrameworkElement;

            if (_freeLocationContent != null)
            {
                _freeLocationContent.SizeChanged += OnControlSizeChanged;
            }
            else if (_defaultLocationContent != null)
            {
                // Set only when no free part exists, so a template holding both parts leaves the
                // default part without this margin binding.
                _defaultLocationContent.SetBinding(MarginProperty, new Binding("ImageBottomRight")
                {
                    Converter = _converter
                });
            }
                
            // A template applied after loading misses the setup calls in OnLoaded, so scale,
            // highlight hand-off and position are replayed here.
            if (IsLoaded)
            {
                OnScaleChanged(null, null);
                if (_visualAreaControl != null &&
                    ScanImageControlBase.GetDisplayTarget(_visualAreaControl) == DisplayTarget.ScreenShot)
                {
                    OnHighlightedBodyPatternChanged(null, null);
                }
                UpdateBodyPatternLocation();
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in OnLoaded and OnApplyTemplate; clearing the view model
        /// also detaches its PropertyChanged handler.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ServiceManager.Instance.GetService<IBodyPatternService>().HighlightedBodyPatternChanged -= OnHighlightedBodyPatternChanged;
            PrimaryTissueAreaViewModel = null;
            if (_visualControl != null)
            {
                _visualControl.SizeChanged -= OnControlSizeChanged;
            }
            if (_freeLocationContent != null)
            {
                _freeLocationContent.SizeChanged -= OnControlSizeChanged;
            }
            _propertyChangeNotifier.RemoveHandlers();
        }

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old view model to the new
        /// one, so only the current primary area triggers updates; assigning the same instance does
        /// nothing.
        /// </summary>
        private VisualAreaViewModel PrimaryTissueAreaViewModel
        {
            get { return _primaryTissueAreaViewModel; }
            set
            {
                if (_primaryTissueAreaViewModel != value)
                {
                    if (_primaryTissueAreaViewModel != null)
                    {
                        _primaryTissueAreaViewModel.PropertyChanged -= PrimaryTissueAreaViewModelOnPropertyChanged;
                    }

                    _primaryTissueAreaViewModel = value;
                    if (_primaryTissueAreaViewModel != null)
                    {
                        _primaryTissueAreaViewModel.PropertyChanged += PrimaryTissueAreaViewModelOnPropertyChanged;
                    }
                }
            }
        }

        private void PrimaryTissueAreaViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Coordinate")
            {
                // Queued at Background priority, so positioning runs after pending layout and
                // render work and sees the new coordinate.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action) UpdateBodyPatternLocation);
            }
        }

        /// <summary>
        /// Maps a view model to its rendered control: the item container generated for it in
        /// VisualAreasContainer, whose first visual child is cast to the area control.
        /// </summary>
        private VisualAreaControlBase GetControlFromViewMode(VisualAreaViewModel viewModel)
        {
            var generator = _visualControl.VisualAreasContainer.ItemContainerGenerator;
            DependencyObject obj = generator.ContainerFromItem(viewModel);
            return (VisualAreaControlBase)VisualTreeHelper.GetChild(obj, 0);
        }

        /// <summary>
        /// Resolves the ancestors and primary tissue area that positioning and the converter depend
        /// on. A failure is logged, but the scale watcher is still attached and positioning still
        /// attempted.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _visualControl = Utility.GetParentObject<VisualControlBase>(this);
                _scanImageControl = Utility.GetParentObject<ScanImageControl>(_visualControl);
                var visualViewModel = (VisualViewModel)_visualControl.DataContext;
                // First throws when no area matches the primary tissue area, which lands in the
                // catch below.
                PrimaryTissueAreaViewModel = visualViewModel.VisualAreas.First(x => x.VisualArea == visualViewModel.Visual.PrimaryTissueArea);
                // A hidden area leaves _visualAreaControl null, so both placement paths skip.
                if (PrimaryTissueAreaViewModel.IsVisible)
                {
                    _visualAreaControl = GetControlFromViewMode(PrimaryTissueAreaViewModel);
                }
                _visualControl.SizeChanged += OnControlSizeChanged;

                // Highlight hand-off and progress bar lookup apply only when the area renders for
                // a screenshot.
                if (_visualAreaControl != null &&
                    ScanImageControlBase.GetDisplayTarget(_visualAreaControl) == DisplayTarget.ScreenShot)
                {
                    // Watch HightlightedBodyPattern changed event.
                    IBodyPatternService bodyPatternService = ServiceManager.Instance.GetService<IBodyPatternService>();
                    bodyPatternService.HighlightedBodyPatternChanged += OnHighlightedBodyPatternChanged;
                    OnHighlightedBodyPatternChanged(null, null);

                    // Walks up from the scan image to its UserControl and then to that control's
                    // Grid, and takes the first progress bar found below that grid.
                    ScanImageControl scanImage =
                        Utility.GetParentObject<ScanImageControl>(_visualControl);
                    UserControl screenShotControl =
                        Utility.GetParentObject<UserControl>(scanImage);
                    Grid clip = Utility.GetParentObject<Grid>(screenShotControl);
                    List<CineProgressbar> list = Utility.GetDescendants<CineProgressbar>(clip);
                    if (list.Count > 0)
                    {
                        _progressbar = list.First();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("BodyPatternView OnLoaded, exception:{0}.", ex);
            }

            // The immediate call applies the current scale without waiting for a change.
            _propertyChangeNotifier.AddHandler(ScanImageControlBase.ScaleProperty, OnScaleChanged);
            OnScaleChanged(null, null);
            UpdateBodyPatternLocation();
        }

        /// <summary>
        /// Also called with null arguments from load and template code. When the service's
        /// highlighted screen pattern wraps this view's BodyPattern, it receives the content
        /// element in use, with the default part preferred; otherwise nothing changes.
        /// </summary>
        private void OnHighlightedBodyPatternChanged(object sender, EventArgs e)
        {
            BodyPatternViewModel viewModel = DataContext as BodyPatternViewModel;
            if (viewModel == null) return;

            IBodyPatternService bodyPatternService = ServiceManager.Instance.GetService<IBodyPatternService>();
            ScreenBodyPattern screenBodyPattern = bodyPatternService.HighlightedBodyPattern;
            BodyPattern bodyPattern = viewModel.BodyPattern;
            if (screenBodyPattern != null && screenBodyPattern.BodyPattern == bodyPattern)
            {
                if (_defaultLocationContent != null)
                {
                    screenBodyPattern.MainMonitorBodyPatternControl = _defaultLocationContent;
                }
                else if (_freeLocationContent != null)
                {
                    screenBodyPattern.MainMonitorBodyPatternControl = _freeLocationContent;
                }
            }
        }

        private void OnControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only free placement uses control sizes here; default placement relies on its
            // binding.
            if (CustomizedLocation != (Point)BodyPattern.InvalidLocation)
            {
                UpdateBodyPatternLocation();
            }
        }

        /// <summary>
        /// Forces the Margin binding to run the converter again; guarded so it only happens in
        /// default placement.
        /// </summary>
        private void UpdateMarginBinding()
        {
            if (CustomizedLocation == (Point)BodyPattern.InvalidLocation && _defaultLocationContent != null)
            {
                var binding = _defaultLocationContent.GetBindingExpression(MarginProperty);
                if (binding != null)
                {
                    binding.UpdateTarget();
                }
            }
        }

        /// <summary>
        /// Shrinks content horizontally by the attached Scale, capped at 1 so it never grows. Only
        /// ScaleX is set, only on a part that already has a ScaleTransform, and the free part takes
        /// priority.
        /// </summary>
        private void OnScaleChanged(object sender, EventArgs e)
        {
            Double currentScale = ScanImageControlBase.GetScale(this);
            if (_freeLocationContent != null && _freeLocationContent.RenderTransform is ScaleTransform)
            {
                ((ScaleTransform)_freeLocationContent.RenderTransform).ScaleX = Math.Min(1, currentScale);
            }
            else if (_defaultLocationContent != null && _defaultLocationContent.RenderTransform is ScaleTransform)
            {
                ((ScaleTransform)_defaultLocationContent.RenderTransform).ScaleX = Math.Min(1, currentScale);
            }
        }

        public Command MouseLeftButtonUpCommand { get; private set; }

        #region Nested Types

        /// <summary>
        /// Body Image's margin converter.
        /// </summary>
        private class ToMarginConverter : IValueConverter
        {
            private readonly BodyPatternView _view;

            public ToMarginConverter(BodyPatternView view)
            {
                if (view == null)
                    throw new ArgumentNullException("view");
                _view = view;
            }

            /// <summary>
            /// Returns UnsetValue when the value or controls are missing, the tissue area is hidden
            /// or a transform fails, so the binding applies no computed margin.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value != null && value != DependencyProperty.UnsetValue && _view._visualControl != null && _view._visualAreaControl != null && _view._visualAreaControl.IsVisible)
                {
                    try
                    {
                        // Space kept free on the right for a scale bar, shrunk with the view
                        // scale: at scale 0.5 it is 48.
                        const double reservedWidthForScaleBar = 96;
                        Point bottomRight = (Point) value;
                        // A default (0, 0) point stands for the visual control's own bottom-right
                        // corner, which gives zero right and bottom margins before adjustment and
                        // no scale bar reserve.
                        if (bottomRight == new Point()) // Bottom right corner point of data coordinate.
                        {
                            return CalculateRightBottomMargin(new Point(_view._visualControl.RenderSize.Width, _view._visualControl.RenderSize.Height), 0, true);
                        }
                        VisualViewModel visual = _view._visualControl.DataContext as VisualViewModel;
                        if (visual != null)
                        {
                            // The point goes from data coordinates through the area's
                            // ConvertMatrix into area pixels, then into visual control
                            // coordinates.
                            bottomRight = _view._visualAreaControl.ConvertMatrix.Transform(bottomRight);
                            var mat = _view._visualAreaControl.TransformToAncestor(_view._visualControl);
                            bottomRight = mat.Transform(bottomRight);

                            double scale = Math.Min(1, ScanImageControlBase.GetScale(_view));
                            // Progress bar avoidance applies only when the visual has no
                            // TimeMotion part.
                            return CalculateRightBottomMargin(bottomRight, reservedWidthForScaleBar * scale,
                                                              visual.Visual.TimeMotion == null);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("BodyPatternView.ToMarginConverter.Convert error. ex:{0}.", ex);
                    }
                }
                return DependencyProperty.UnsetValue;
            }

            /// <summary>
            /// Builds a margin from the visual control's right and bottom edges to the point, then
            /// widens the right margin by any overlap with the scale bar reserve or the progress
            /// bar. Example: width 800, point X 750, reserve 96 gives overlay 46 and a right margin
            /// of 50 + 46 = 96.
            /// </summary>
            private Thickness CalculateRightBottomMargin(Point bottomRight, double reservedForScaleBar, bool tissueOnly)
            {
                double widthOverlay = Math.Max(0, bottomRight.X + reservedForScaleBar - _view._visualControl.RenderSize.Width);
                if (_view._progressbar != null && tissueOnly)
                {
                    // Both positions are compared in window coordinates, and only inside the
                    // application's main window.
                    Window window = Window.GetWindow(_view._visualControl);
                    if (window != null && window == Application.Current.MainWindow)
                    {
                        var mat = _view._progressbar.TransformToAncestor(window);
                        Point progressbarLocation = mat.Transform(new Point(0, 0));
                        mat = _view._visualControl.TransformToAncestor(window);
                        Point visualBottomRight = mat.Transform(bottomRight);
                        // If the point lies past the progress bar's left edge, the right margin
                        // grows by that distance.
                        widthOverlay = Math.Max(widthOverlay, visualBottomRight.X - progressbarLocation.X);
                    }
                }

                // The casts truncate toward zero.
                int marginRight = (int)(_view._visualControl.RenderSize.Width - bottomRight.X + widthOverlay);
                int marginBottom = (int)(_view._visualControl.RenderSize.Height - bottomRight.Y);
                if (_view._defaultLocationContent != null)
                {
                    // Keeps the content inside the control: a content width of 750 with right
                    // margin 96 in an 800-wide control gives adjustment 46 and a margin of 50.
                    int adjustment = (int)(_view._defaultLocationContent.ActualWidth + marginRight - _view._visualControl.RenderSize.Width);
                    if (adjustment > 0)
                    {
                        marginRight -= adjustment;
                    }
                }

                ScanImageControl scanImage = Utility.GetParentObject<ScanImageControl>(_view._visualControl);
                if (scanImage != null)
                {
                    var viewModel = scanImage.DataContext as ScanImageViewModel;
                    if (viewModel != null && viewModel.ImageRelayout)
                    {
                        // With relayout, the right margin is never below CoerciveOffset; this runs
                        // last, so it overrides the width adjustment.
                        if (marginRight < viewModel.CoerciveOffset)
                        {
                            marginRight = (int)viewModel.CoerciveOffset;
                        }
                    }
                }
                return new Thickness(0, 0, marginRight, marginBottom);
            }

            /// <summary>
            /// The conversion is one-way only.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
