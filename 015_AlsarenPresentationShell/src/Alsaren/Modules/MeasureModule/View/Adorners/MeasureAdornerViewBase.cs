/*
 * Draws a measurement overlay as a WPF shape: the shape's own outline, a text annotation placed
 * beside the first point, and a marker geometry at each point. When a view model deriving from
 * MeasureAdornerVMBase becomes the DataContext, the view binds its points, state, style and sizes
 * to that view model, the shared MeasureSettingVM instance and the nearest VisualAreaControlBase
 * ancestor. Property-change callbacks rebuild only the affected cached part, either the annotation
 * text and position or the marker list, and then invalidate rendering. A full refresh runs through
 * Update, which is gated by a ProcessingBreaker so that work done while binding can be batched.
 * OnRender draws the base shape first and then paints the cached annotation and markers over it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Alsaren.Controls.Extensions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    /// <summary>
    /// Subclasses supply the shape outline through Shape's DefiningGeometry and may override the
    /// OnUpdate hooks to change how the annotation and markers are built.
    /// </summary>
    public abstract class MeasureAdornerViewBase : Shape
    {
        /// <summary>
        /// Reuses Polyline's Points property so that a point list can be bound the same way as on a
        /// polyline. Any change triggers a full Update, unless updates are paused.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = Polyline.PointsProperty.AddOwner(typeof(MeasureAdornerViewBase),
           new FrameworkPropertyMetadata(null, OnPointsChanged));

        /// <summary>
        /// Text brush for the annotation. Changing this or any font property rebuilds the formatted
        /// annotation text.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            "Foreground", typeof(Brush), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(Brushes.Yellow, OnAnnotationChanged));

        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register(
            "FontFamily", typeof(FontFamily), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(new FontFamily("Calibri"), OnAnnotationChanged));

        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(
            "FontSize", typeof(double), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(18d, OnAnnotationChanged));

        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register(
            "FontWeight", typeof(FontWeight), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(FontWeights.Bold, OnAnnotationChanged));

        /// <summary>
        /// Marker factory used to build one geometry per point. Changing it, the pens, the size or
        /// the active index rebuilds the marker list.
        /// </summary>
        public static readonly DependencyProperty CalliperProperty = DependencyProperty.Register(
            "Calliper", typeof(Calliper), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(Callipers.XCross, OnCalliperChanged));

        public static readonly DependencyProperty CalliperPenProperty = DependencyProperty.Register(
            "CalliperPen", typeof(Pen), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(new Pen(Brushes.Yellow, 1), OnCalliperChanged));

        public static readonly DependencyProperty ActiveCalliperPenProperty = DependencyProperty.Register(
           "ActiveCalliperPen", typeof(Pen), typeof(MeasureAdornerViewBase),
           new FrameworkPropertyMetadata(new Pen(Brushes.LimeGreen, 1), OnCalliperChanged));

        /// <summary>
        /// Marker size in device-independent units. It also sets the offset of the annotation away
        /// from the first point.
        /// </summary>
        public static readonly DependencyProperty CalliperSizeProperty = DependencyProperty.Register(
            "CalliperSize", typeof(int), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(10, OnCalliperChanged));

        /// <summary>
        /// Index into Points of the marker drawn with ActiveCalliperPen. The default of -1 matches
        /// no index, so every marker uses CalliperPen.
        /// </summary>
        public static readonly DependencyProperty ActiveCalliperIndexProperty = DependencyProperty.Register(
            "ActiveCalliperIndex", typeof(int), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(-1, OnCalliperChanged));

        /// <summary>
        /// Candidate brush for Stroke while the view model reports editing. Neither stroke brush is
        /// drawn directly: both only feed the Stroke multi-binding set up in SetAutoBinding.
        /// </summary>
        public static readonly DependencyProperty ActiveStrokeProperty = DependencyProperty.Register(
            "ActiveStroke", typeof(Brush), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(Brushes.LimeGreen, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty NormalStrokeProperty = DependencyProperty.Register(
            "NormalStroke", typeof(Brush), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(Brushes.Yellow, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty AnnotationProperty = DependencyProperty.Register(
            "Annotation", typeof(string), typeof(MeasureAdornerViewBase),
            new FrameworkPropertyMetadata(string.Empty, OnAnnotationChanged));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(MeasureAdornerViewBase), new FrameworkPropertyMetadata(false, OnIsActiveChanged));

        /// <summary>
        /// Has no change callback. It takes effect only through the StrokeDashArray multi-binding,
        /// so it has no effect until SetAutoBinding has run.
        /// </summary>
        public static readonly DependencyProperty UseDashLineProperty = DependencyProperty.Register(
            "UseDashLine", typeof(bool), typeof(MeasureAdornerViewBase), new PropertyMetadata(true));

        /// <summary>
        /// 是否启用虚线渲染
        /// </summary>
        public bool UseDashLine
        {
            get { return (bool)GetValue(UseDashLineProperty); }
            set { SetValue(UseDashLineProperty, value); }
        }

        public Brush NormalStroke
        {
            get { return (Brush)GetValue(NormalStrokeProperty); }
            set { SetValue(NormalStrokeProperty, value); }
        }

        public Brush ActiveStroke
        {
            get { return (Brush)GetValue(ActiveStrokeProperty); }
            set { SetValue(ActiveStrokeProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public string Annotation
        {
            get { return (string)GetValue(AnnotationProperty); }
            set { SetValue(AnnotationProperty, value); }
        }

        public int ActiveCalliperIndex
        {
            get { return (int)GetValue(ActiveCalliperIndexProperty); }
            set { SetValue(ActiveCalliperIndexProperty, value); }
        }

        public Calliper Calliper
        {
            get { return (Calliper)GetValue(CalliperProperty); }
            set { SetValue(CalliperProperty, value); }
        }

        public Pen CalliperPen
        {
            get { return (Pen)GetValue(CalliperPenProperty); }
            set { SetValue(CalliperPenProperty, value); }
        }
        public Pen ActiveCalliperPen
        {
            get { return (Pen)GetValue(ActiveCalliperPenProperty); }
            set { SetValue(ActiveCalliperPenProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        public int CalliperSize
        {
            get { return (int)GetValue(CalliperSizeProperty); }
            set { SetValue(CalliperSizeProperty, value); }
        }

        public PointCollection Points
        {
            get { return (PointCollection)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }
        /// <summary>
        /// True while a pause handle from CreateUpdateBreaker is still held. The static change
        /// callbacks check it so that they skip work during that time.
        /// </summary>
        protected bool IsUpdatePaused
        {
            get { return _updateBreaker.Paused; }
        }

        /// <summary>
        /// Makes the default Stroke yellow, so the outline is visible before the Stroke binding is
        /// set.
        /// </summary>
        static MeasureAdornerViewBase()
        {
            StrokeProperty.OverrideMetadata(typeof(MeasureAdornerViewBase),
                new FrameworkPropertyMetadata(Brushes.Yellow));
        }
        /// <summary>
        /// Update is passed to the breaker as its callback. The DataContext handler is what turns
        /// on the whole binding and update chain.
        /// </summary>
        protected MeasureAdornerViewBase()
        {
            DataContextChanged += OnDataContextChanged;
            _updateBreaker = new ProcessingBreaker(Update);
        }

        /// <summary>
        /// Cached annotation built by UpdateAnnotation and drawn in OnRender. It stays null while
        /// there are no points.
        /// </summary>
        private FormattedText _formattedAnnotation = null;
        /// <summary>
        /// A position of (-1,-1) marks the annotation as hidden, because OnRenderAnnotation draws
        /// only at non-negative coordinates.
        /// </summary>
        private Point _annotationPoint = new Point(-1, -1);
        /// <summary>
        /// Marker geometries cached in the same order as Points, so that a list index lines up with
        /// ActiveCalliperIndex.
        /// </summary>
        private readonly List<Geometry> _callipers = new List<Geometry>();
        private readonly ProcessingBreaker _updateBreaker;
        /// <summary>
        /// Stays null until the first DataContext change. After that it points to OnUpdated while a
        /// DataContext is present, or to DoNoting while there is none.
        /// </summary>
        private Action _updateAction;

        /// <summary>
        /// Picks the Stroke brush from three inputs, in this order: the editing flag, the normal
        /// brush and the active brush.
        /// </summary>
        private class BoolToBrushConverter : IMultiValueConverter
        {
            private static BoolToBrushConverter _conveter;

            public static BoolToBrushConverter Converter
            {
                // One shared instance, created the first time it is read.
                get { return _conveter ?? (_conveter = new BoolToBrushConverter()); }
            }

            #region Implementation of IMultiValueConverter

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Any count other than three returns Binding.DoNothing, which leaves the current
                // Stroke value unchanged.
                if (values != null && values.Length == 3)
                {
                    try
                    {
                        var b = false;
                        // A flag value that cannot be converted, such as an unresolved binding
                        // value, leaves b false, so the normal brush is chosen.
                        try
                        {
                            b = System.Convert.ToBoolean(values[0]);
                        }
                        catch (Exception)
                        {
                        }

                        var normalBrush = values[1] as Brush;
                        var activeBrush = values[2] as Brush;
                        return b ? activeBrush : normalBrush;
                    }
                    catch (Exception)
                    {
                    }
                }

                return Binding.DoNothing;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
        /// <summary>
        /// Turns the UseDashLine flag and a dash pattern setting into a StrokeDashArray. The
        /// pattern has the form name:a,b,..., for example "dash:4,2", which gives the dash array
        /// {4, 2}.
        /// </summary>
        private class DashLineTypeConverter : IMultiValueConverter
        {
            private static DashLineTypeConverter _conveter;

            public static DashLineTypeConverter Converter
            {
                get { return _conveter ?? (_conveter = new DashLineTypeConverter()); }
            }

            #region Implementation of IMultiValueConverter

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values != null && values.Length >= 2)
                {
                    try
                    {
                        // values[0] is bound to this control's UseDashLine, so it is a bool. If
                        // the cast fails, the catch block logs the error and the {1, 7} fallback
                        // below is used.
                        var use = (bool)values[0];
                        var pattern = values[1] as string;
                        // If dashes are turned off, or the pattern is empty, the else branch
                        // returns {1, 0}: dashes with zero gaps, which draw as a solid line.
                        if (!string.IsNullOrEmpty(pattern) && use)
                        {
                            // Only the text after the first ':' is used. A pattern without ':'
                            // produces fewer than two parts and falls through to the default {1,
                            // 7}.
                            var ts = pattern.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                            if (ts.Length >= 2)
                            {
                                var array = ts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                if (array.Length >= 1)
                                {
                                    var ret = new List<double>();
                                    foreach (var s in array)
                                    {
                                        // double.Parse uses the current culture. A bad number
                                        // throws, the catch logs it, and the method returns the
                                        // default below.
                                        ret.Add(double.Parse(s));
                                    }

                                    return new DoubleCollection(ret);
                                }
                            }
                        }
                        else
                        {
                            return new DoubleCollection { 1, 0 };
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed converter adorner dashline.ex:{0}", ex);
                    }
                }

                // Default pattern, returned for too few inputs, a malformed pattern or a parse
                // failure: dashes of 1 unit with gaps of 7, in multiples of the stroke thickness.
                return new DoubleCollection(new[] { 1d, 7d });
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }

        /// <summary>
        /// Also registered as the breaker's callback. It runs the current update action only when
        /// not paused, so it does nothing before any DataContext has been set.
        /// </summary>
        private void Update()
        {
            if (!_updateBreaker.Paused)
            {
                if (_updateAction != null)
                    _updateAction();
            }
        }

        /// <summary>
        /// Callers wrap bulk changes in a using block. While the handle is alive, the change
        /// callbacks skip their rebuilds.
        /// </summary>
        protected IDisposable CreateUpdateBreaker()
        {
            return _updateBreaker.PauseProcessing();
        }

        /// <summary>
        /// Full refresh in fixed order: the shape geometry, then the annotation, then the markers,
        /// and finally a redraw request.
        /// </summary>
        protected virtual void OnUpdated()
        {
            UpdateGeometry();
            UpdateAnnotation();
            UpdateCalliper();
            InvalidateVisual();
        }
        private void DoNoting()
        {

        }

        /// <summary>
        /// The whole rebinding runs under a pause, so the many property changes caused by the new
        /// bindings do not each trigger a rebuild.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            using (CreateUpdateBreaker())
            {
                if (e.NewValue != null)
                {
                    // The action is set before the bindings, so that any later Update, once the
                    // pause ends, already calls the refresh routine for the new context.
                    _updateAction = OnUpdated;
                }
                else
                {
                    _updateAction = DoNoting;
                }

                // Old bindings are removed before new ones are added, so no binding stays attached
                // to the previous view model.
                if (e.OldValue != null)
                {
                    ClearAutoBinding();
                }

                if (e.NewValue != null)
                {
                    SetAutoBinding();
                }
            }

           
        }
        /// <summary>
        /// Clears exactly the set of properties that SetAutoBinding binds. A subclass that adds
        /// bindings should clear them here as well.
        /// </summary>
        protected virtual void ClearAutoBinding()
        {
            BindingOperations.ClearBinding(this, PointsProperty);
            BindingOperations.ClearBinding(this, IsActiveProperty);
            BindingOperations.ClearBinding(this, VisibilityProperty);
            BindingOperations.ClearBinding(this, AnnotationProperty);
            BindingOperations.ClearBinding(this, ActiveCalliperIndexProperty);
            BindingOperations.ClearBinding(this, CalliperProperty);
            BindingOperations.ClearBinding(this, CalliperSizeProperty);
            BindingOperations.ClearBinding(this, FontSizeProperty);
            BindingOperations.ClearBinding(this, StrokeThicknessProperty);
            BindingOperations.ClearBinding(this, NormalStrokeProperty);
            BindingOperations.ClearBinding(this, StrokeProperty);
            BindingOperations.ClearBinding(this, StrokeDashArrayProperty);
        }

        /// <summary>
        /// Only a DataContext deriving from MeasureAdornerVMBase gets bindings. Any other non-null
        /// object leaves the properties at their current values.
        /// </summary>
        protected virtual void SetAutoBinding()
        {

            if (DataContext == null)
                return;

            var d = DataContext as MeasureAdornerVMBase;

            if (d != null)
            {
                {
                    var sourceBinding = new Binding("Points")
                                        {
                                            Mode = BindingMode.OneWay,
                                            Source = DataContext
                                        };

                    // Takes ConvertMatrix from the nearest VisualAreaControlBase ancestor, so the
                    // result depends on where this view sits in the visual tree.
                    var transformMatrixBinding = new Binding("ConvertMatrix")
                                                 {
                                                     Mode = BindingMode.OneWay,
                                                     RelativeSource = new RelativeSource
                                                                      {
                                                                          AncestorType = typeof(VisualAreaControlBase)
                                                                      }
                                                 };

                    // Points is computed from the view model's points together with that matrix.
                    // The result changes when either input changes.
                    var b = new MultiBinding()
                            {
                                Mode = BindingMode.OneWay,
                                Converter = PointsTransformConverterExtension.Converter
                            };
                    b.Bindings.Add(sourceBinding);
                    b.Bindings.Add(transformMatrixBinding);
                    SetBinding(PointsProperty, b);
                }

                {
                    var sourceBinding = new Binding("IsActive")
                        {
                            Mode = BindingMode.OneWay,
                            Source = DataContext
                        };

                    SetBinding(IsActiveProperty, sourceBinding);
                }

                {
                    var sourceBinding = new Binding("IsVisible")
                                        {
                                            Mode = BindingMode.OneWay,
                                            Source = DataContext,
                                            Converter = BoolToVisibilityConverterExtension.Converter
                                        };

                    SetBinding(VisibilityProperty, sourceBinding);
                }

                {
                    var sourceBinding = new Binding("Annotation")
                                        {
                                            Mode = BindingMode.OneWay,
                                            Source = DataContext
                                        };
                    SetBinding(AnnotationProperty, sourceBinding);
                }

                {
                    var sourceBinding = new Binding("ActivePointIndex")
                                        {
                                            Mode = BindingMode.OneWay,
                                            Source = DataContext,
                                        };
                    SetBinding(ActiveCalliperIndexProperty, sourceBinding);
                }

                {
                    var sourceBinding = new Binding("Calliper")
                                        {
                                            Mode = BindingMode.OneWay,
                                            Source = DataContext
                                        };
                    SetBinding(CalliperProperty, sourceBinding);
                }

                // Marker size, font size and stroke thickness come from the global settings. When
                // scaling is enabled, each is multiplied by the display scale.
                SetScaleRelativeBinding(CalliperSizeProperty, "CalliperSize");
                SetScaleRelativeBinding(FontSizeProperty, "FontSize");
                SetScaleRelativeBinding(StrokeThicknessProperty, "StrokeThickness");

                {
                    var sourceBinding = new Binding("Stroke")
                    {
                        Mode = BindingMode.OneWay,
                        Source = MeasureSettingVM.Instance
                    };
                    SetBinding(NormalStrokeProperty, sourceBinding);
                }

                {
                    // The InEditing binding has no Source, so it resolves against the DataContext.
                    // NormalStroke and ActiveStroke are read from this control.
                    var converter = new MultiBinding { Converter = BoolToBrushConverter.Converter };
                    converter.Bindings.Add(new Binding("InEditing"));
                    converter.Bindings.Add(new Binding("NormalStroke") { Source = this });
                    converter.Bindings.Add(new Binding("ActiveStroke") { Source = this});
                    SetBinding(StrokeProperty, converter);
                }

                {
                    var converter = new MultiBinding { Converter = DashLineTypeConverter.Converter };
                    converter.Bindings.Add(new Binding("UseDashLine") {Source = this});
                    converter.Bindings.Add(new Binding("AdornerDashLineType")
                    {
                        Mode = BindingMode.OneWay,
                        Source = MeasureSettingVM.Instance
                    });
                    SetBinding(StrokeDashArrayProperty, converter);
                }
            }
        }

        /// <summary>
        /// Reads a boolean ScaleAdorner setting under VideoOutput, which defaults to false. When it
        /// is true, the value is multiplied by ScanImageControlBase.ScaleProperty as read on this
        /// element. For example, a setting of 10 at scale 1.5 gives 15. When it is false, the
        /// source binding is applied unchanged.
        /// </summary>
        private void SetScaleRelativeBinding(DependencyProperty dp, BindingBase sourceBinding)
        {
            var scaleAdorner = ResourceManager.GetValue("VideoOutput", "ScaleAdorner", false);
            var targetBinding = sourceBinding;
            if (scaleAdorner)
            {
                var converter = new MultiBinding
                                {
                                    Mode = BindingMode.OneWay,
                                    Converter = MathConverterExtension.Converter,
                                    ConverterParameter = "x*y"
                                };
                var scaleBinding = new Binding
                                   {
                                       Mode = BindingMode.OneWay,
                                       RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                                       Path = new PropertyPath(ScanImageControlBase.ScaleProperty)
                                   };

                converter.Bindings.Add(sourceBinding);
                converter.Bindings.Add(scaleBinding);

                targetBinding = converter;
            }

            SetBinding(dp, targetBinding);
        }

        /// <summary>
        /// Convenience overload that binds one-way to the named property of the shared
        /// MeasureSettingVM instance.
        /// </summary>
        private void SetScaleRelativeBinding(DependencyProperty dp, string propertyName)
        {
            var sourceBinding = new Binding(propertyName)
                                {
                                    Mode = BindingMode.OneWay,
                                    Source = MeasureSettingVM.Instance
                                };

            SetScaleRelativeBinding(dp, sourceBinding);
        }


        /// <summary>
        /// Becoming Visible runs the points handler again, so the geometry, annotation and markers
        /// are rebuilt for any changes made while hidden. Its argument object is not read there.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == VisibilityProperty)
            {
                if (Visibility == System.Windows.Visibility.Visible)
                {
                    OnPointsChanged(this, e);
                }
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Acts only when IsActive becomes true and updates are not paused. Turning it off does not
        /// call the hook.
        /// </summary>
        private static void OnIsActiveChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var adorner = obj as MeasureAdornerViewBase;
            if (adorner != null && adorner.IsActive && !adorner.IsUpdatePaused)
            {
                Logger.WriteLineError("MeasureAdornerViewBase OnIsActiveChanged");
                adorner.OnIsActiveChanged();
                adorner.InvalidateVisual();
            }
        }

        protected virtual void OnIsActiveChanged()
        {

        }

        /// <summary>
        /// Routed through Update, so it runs OnUpdated only when a DataContext is present and the
        /// breaker is not paused.
        /// </summary>
        protected static void OnPointsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var adorner = obj as MeasureAdornerViewBase;
            if (adorner != null && !adorner.IsUpdatePaused)
            {
                adorner.Update();
            }
        }

        /// <summary>
        /// Rebuilds only the text and its position, not the shape or the markers.
        /// </summary>
        protected static void OnAnnotationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var adorner = obj as MeasureAdornerViewBase;
            if (adorner != null && !adorner.IsUpdatePaused)
            {
                adorner.UpdateAnnotation();
                adorner.InvalidateVisual();
            }

        }

        /// <summary>
        /// Rebuilds only the marker list. The choice of active pen is made later, at render time.
        /// </summary>
        protected static void OnCalliperChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var adorner = obj as MeasureAdornerViewBase;
            if (adorner != null && !adorner.IsUpdatePaused)
            {
                adorner.UpdateCalliper();
                adorner.InvalidateVisual();
            }
        }

        protected void UpdateGeometry()
        {
            OnUpdateGeometry();
        }

        protected virtual void OnUpdateGeometry()
        {

        }

        /// <summary>
        /// The list is cleared before refilling, so the cached markers always match the latest
        /// OnUpdateCalliper result and never pile up.
        /// </summary>
        protected void UpdateCalliper()
        {
            _callipers.Clear();
            var calliperList = OnUpdateCalliper();
            _callipers.AddRange(calliperList);
        }

        /// <summary>
        /// Returns one geometry for each point, in point order, or an empty list when Points is
        /// null or empty.
        /// </summary>
        protected virtual List<Geometry> OnUpdateCalliper()
        {
            var callipers = new List<Geometry>();
            if (Points != null && Points.Count > 0)
            {
                foreach (var position in Points)
                {
                    callipers.Add(Calliper.CreateCalliperView(position, CalliperSize));
                }
            }


            return callipers;
        }

        protected void UpdateAnnotation()
        {
            OnUpdateAnnotation(out _annotationPoint, out _formattedAnnotation);
        }

        /// <summary>
        /// With no points, both outputs are set to the hidden state: location (-1,-1) and no text.
        /// </summary>
        protected virtual void OnUpdateAnnotation(out Point location, out FormattedText formattedText)
        {

            if (Points != null && Points.Count > 0)
            {
                formattedText = GetFormattedText();

                // The placement is fixed at LeftTop, so only that case runs: the text ends left of
                // the first point and is shifted up by offsetY.
                var placement = AlignmentEnum.LeftTop;
                var width = formattedText.Width;
                var height = formattedText.Height;

                // Half the sum of the text's descent below the baseline and its ink extent. For
                // example, height 20, baseline 16 and extent 14 give (20-16+14)/2 = 9.
                var offsetY = (formattedText.Height - formattedText.Baseline + formattedText.Extent) / 2;

                var x = 0d;
                var y = 0d;

                //根据位置设置文本显示的坐标点
                location = Points[0];
                // First moves up and left by the marker size. For example, the point (100,50) with
                // size 10 becomes (90,40).
                location.Offset(-CalliperSize, -CalliperSize);
                switch (placement)
                {
                    case AlignmentEnum.RightTop:
                        y = -offsetY;
                        break;
                    case AlignmentEnum.RightBottom:
                        x = -width / 2;
                        y = -height;
                        break;
                    case AlignmentEnum.LeftTop:
                        // With width 60 and offsetY 9, the location (90,40) becomes (30,31).
                        x = -width;
                        y = -offsetY;
                        break;
                }
                location.Offset(x, y);
                // Negative coordinates are clamped to 0. This keeps the text on screen and also
                // ensures OnRenderAnnotation's non-negative check passes.
                if (location.X < 0)
                {
                    location.X = 0d;
                }
                if (location.Y < 0)
                {
                    location.Y = 0d;
                }

            }
            else
            {
                location = new Point(-1, -1);
                formattedText = null;
            }
        }

        /// <summary>
        /// Shape's base rendering draws the defining geometry with Stroke. The annotation and
        /// markers are then painted on top of it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {

            base.OnRender(drawingContext);

            OnRenderAnnotation(drawingContext);
            OnRenderCallipers(drawingContext);
        }

        protected FormattedText GetFormattedText()
        {
            // A null annotation is treated as an empty string.
            var text = Annotation ?? string.Empty;
            var culture = CultureInfo.GetCultureInfo("en-us");
            // The Calibri typeface passed here is only a starting value. The FontFamily and
            // FontWeight properties replace it on the next lines.
            var ft = new FormattedText(
                text,
                culture,
                FlowDirection.LeftToRight,
                new Typeface("Calibri"),
                FontSize,
                Foreground);
            ft.SetFontFamily(FontFamily);
            ft.SetFontWeight(FontWeight);

            return ft;
        }
        private void OnRenderAnnotation(DrawingContext drawingContext)
        {
            // Draws the annotation only when both coordinates are non-negative, so the (-1,-1)
            // marker hides it.
            if (_formattedAnnotation != null && _annotationPoint.X >= 0 && _annotationPoint.Y >= 0)
            {
                drawingContext.DrawText(_formattedAnnotation, _annotationPoint);
            }
        }

        private void OnRenderCallipers(DrawingContext drawingContext)
        {
            var count = _callipers.Count;
            if (count == 0)
            {
                return;
            }

            // A null entry from a subclass's marker list is skipped, but the index still advances.
            // This keeps the remaining markers aligned with ActiveCalliperIndex.
            for (var i = 0; i < count; i++)
            {
                var calliper = _callipers[i];
                if (calliper == null)
                    continue;

                if (i == ActiveCalliperIndex)
                {
                    // The transparent fill makes the inside of each marker part of its drawn area
                    // while painting nothing, so only the pen outline is visible.
                    drawingContext.DrawGeometry(Brushes.Transparent, ActiveCalliperPen, calliper);
                }
                else
                {
                    drawingContext.DrawGeometry(Brushes.Transparent, CalliperPen, calliper);

                }
            }
        }

    }

}
