/*
 * Base element for the measurement overlay shapes. It holds the bindable points, pens, pause flag
 * and annotation that the derived OnRender overrides draw from. Changes to Points or MovePoint
 * invalidate the visual only while IsPaused is false, so a paused shape keeps its last rendering.
 * Setting a non-empty Annotation rebuilds the cached AnnotationText, which derived shapes draw
 * after offsetting its anchor with GetValidTextPoint.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Shapes
{
    public abstract class MeasureShapeBase : FrameworkElement, IShape
    {
        /// <summary>
        /// Distance, in device-independent units, by which annotation text is moved up and left
        /// from its anchor point.
        /// </summary>
        protected const int IndexOffSet = 15;

        /// <summary>
        /// Half the width of the X marker drawn at shape points, so each marker is 8×8 units.
        /// </summary>
        protected const int GuiderOffSet = 4;
        /// <summary>
        /// The default pens are single instances stored in metadata and shared by every shape that
        /// does not set its own.
        /// </summary>
        public static readonly DependencyProperty GuiderPenProperty =
            DependencyProperty.Register("GuiderPen", typeof(Pen), typeof(MeasureShapeBase),
                new FrameworkPropertyMetadata(new Pen(Brushes.Yellow, 1)));

        /// <summary>
        /// Dash lengths are multiples of the pen thickness; at thickness 1, {1, 10} gives a 1-unit
        /// dash followed by a 10-unit gap, which looks like dotted line.
        /// </summary>
        public static readonly DependencyProperty ContentPenProperty =
            DependencyProperty.Register("ContentPen", typeof(Pen), typeof(MeasureShapeBase),
                new FrameworkPropertyMetadata(new Pen(Brushes.Yellow, 1) {DashStyle = new DashStyle(new[] {1d, 10d}, 0)}));

        public static readonly DependencyProperty AnnotationProperty = DependencyProperty.Register("Annotation",
            typeof(string), typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(string.Empty, OnAnnotationChanged));

        /// <summary>
        /// IsPaused has no change callback, so unpausing does not trigger a redraw by itself.
        /// </summary>
        public static readonly DependencyProperty IsPausedProperty = DependencyProperty.Register("IsPaused",
            typeof(bool),
            typeof(MeasureShapeBase), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Only assigning a new collection raises the change callback; changing the same collection
        /// in place does not trigger a redraw.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(IEnumerable<Point>),
                typeof(MeasureShapeBase), new FrameworkPropertyMetadata(null, OnPointsChanged));
        public static readonly DependencyProperty MovePointProperty = DependencyProperty.Register("MovePoint",
            typeof(Point),
            typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(PointExtension.Empty, OnPointChanged));

        /// <summary>
        /// Stays null until a non-empty Annotation is set; derived shapes draw it only when
        /// Annotation is not blank.
        /// </summary>
        protected FormattedText AnnotationText;
        public Point MovePoint
        {
            get { return (Point) GetValue(MovePointProperty); }
            set { SetValue(MovePointProperty, value); }
        }
        public IEnumerable<Point> Points
        {
            get { return (IEnumerable<Point>) GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }
        /// <summary>
        /// Redraws only while not paused; a change made while paused becomes visible at the next
        /// redraw from another cause.
        /// </summary>
        protected static void OnPointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var measureShapeBase = obj as MeasureShapeBase;
            if (measureShapeBase != null && !measureShapeBase.IsPaused)
            {
                measureShapeBase.InvalidateVisual();
            }
        }
        protected static void OnPointsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var measureShapeBase = obj as MeasureShapeBase;
            if (measureShapeBase != null && !measureShapeBase.IsPaused)
            {
                measureShapeBase.InvalidateVisual();
            }
        }
        public bool IsPaused
        {
            get => (bool) GetValue(IsPausedProperty);
            set => SetValue(IsPausedProperty, value);
        }

        public Pen GuiderPen
        {
            get => (Pen) GetValue(GuiderPenProperty);
            set => SetValue(GuiderPenProperty, value);
        }

        public Pen ContentPen
        {
            get => (Pen) GetValue(ContentPenProperty);
            set => SetValue(ContentPenProperty, value);
        }

        public string Annotation
        {
            get => (string) GetValue(AnnotationProperty);
            set => SetValue(AnnotationProperty, value);
        }

        protected static void OnAnnotationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var measureShapeBase = obj as MeasureShapeBase;
            // Clearing Annotation keeps the previous FormattedText, so renderers check Annotation
            // itself before drawing the text.
            if (measureShapeBase != null && !string.IsNullOrEmpty(measureShapeBase.Annotation))
            {
                // The text is fixed to 13-unit Tahoma in yellow, formatted with the current
                // culture.
                var annotationText = new FormattedText(measureShapeBase.Annotation,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Tahoma"), 13, Brushes.Yellow);
                // No redraw is requested here, so a new annotation appears at the shape's next
                // render.
                measureShapeBase.AnnotationText = annotationText;
            }
        }

        /// <summary>
        /// Coordinates above 15 are shifted back by 15, and smaller ones are kept so the text is
        /// not moved past the left or top edge. For example, (10, 40) becomes (10, 25).
        /// </summary>
        protected Point GetValidTextPoint(Point textPoint)
        {
            var x = textPoint.X <= IndexOffSet ? textPoint.X : textPoint.X - IndexOffSet;
            var y = textPoint.Y <= IndexOffSet ? textPoint.Y : textPoint.Y - IndexOffSet;
            return new Point(x, y);
        }
    }
}
