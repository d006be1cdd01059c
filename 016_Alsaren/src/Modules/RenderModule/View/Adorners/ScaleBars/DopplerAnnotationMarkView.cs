/*
 * Shows two text labels beside a Doppler annotation point. One reads "INVERT" when the geometry is
 * inverted, and one reads "AC n" when the angle correction is non-zero. Each update builds both
 * labels at the geometry position, shifted left by the scaled Offset. The view does not draw them
 * in its own OnRender. Instead it hands them to a private Adorner on the element's adorner layer.
 * That adorner is created the first time an update finds a layer, and its Visibility is bound to
 * the view's.
 */
namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

    public class DopplerAnnotationMarkView : SychroAdornerViewBase<DopplerAnnotationPoint>
    {
        #region Const



        #endregion

        #region Field

        /// <summary>
        /// Rebuilt from the inherited font properties in the constructor and whenever the font
        /// style changes.
        /// </summary>
        private Typeface _typeface;
        /// <summary>
        /// The latest labels built by OnUpdate and passed to the adorner, which draws them.
        /// </summary>
        private FormattedAnnotation _invertAnnotation;
        private FormattedAnnotation _angleCorrectionAnnotation;


        /// <summary>
        /// Created once, on the first update that finds an adorner layer; until then the labels are
        /// built but never shown.
        /// </summary>
        private AnnotationAdornerView _adorner;
        private AdornerLayer _adornerLayer;
        #endregion

        #region Property

        /// <summary>
        /// Brush for the angle correction label when the angle correction exceeds 60; otherwise
        /// Foreground is used. A change runs TryUpdate.
        /// </summary>
        public Brush AngleCorrctionForeground
        {
            get { return (Brush)GetValue(AngleCorrctionForegroundProperty); }
            set { SetValue(AngleCorrctionForegroundProperty, value); }
        }

        /// <summary>
        /// Horizontal shift of both labels, in unscaled units; positive values are clamped to 0 in
        /// OnUpdate. It has no change callback, so a new value applies at the next update.
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        #endregion

        #region Dependency Property

        public static readonly DependencyProperty AngleCorrctionForegroundProperty =
            DependencyProperty.Register(
                                        "AngleCorrctionForeground",
                                        typeof(Brush),
                                        typeof(DopplerAnnotationMarkView),
                                        new FrameworkPropertyMetadata(DefaultValues.DefaultFontBrush,
                                                new PropertyChangedCallback(OnProperyChaned)));

        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(double), typeof(DopplerAnnotationMarkView), new PropertyMetadata(-40.0d));

        #endregion

        #region Else

        /// <summary>
        /// Draws the two labels from the adorner layer, which lets them appear outside the bounds
        /// of the view itself.
        /// </summary>
        private class AnnotationAdornerView : Adorner
        {
            private FormattedAnnotation _invertAnnotation;
            private FormattedAnnotation _angleCorrectionAnnotation;


            public AnnotationAdornerView(UIElement adornedElement)
                : base(adornedElement)
            {

            }

            /// <summary>
            /// Stores the labels and invalidates, so OnRender draws the new text.
            /// </summary>
            public void Update(FormattedAnnotation invertAnnotation, FormattedAnnotation angleCorrectionAnnotation)
            {
                _invertAnnotation = invertAnnotation;
                _angleCorrectionAnnotation = angleCorrectionAnnotation;
                InvalidateVisual();
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                // A label built with an empty string counts as empty and is skipped. This happens
                // when the geometry is not inverted, or when its angle correction is 0.
                if (_invertAnnotation != null && !_invertAnnotation.IsEmpty)
                {
                    drawingContext.DrawText(_invertAnnotation.FormattedText, _invertAnnotation.Position);
                }

                if (_angleCorrectionAnnotation != null && !_angleCorrectionAnnotation.IsEmpty)
                {
                    drawingContext.DrawText(_angleCorrectionAnnotation.FormattedText, _angleCorrectionAnnotation.Position);
                }
            }
        }

        #endregion

        #region Method

        public DopplerAnnotationMarkView()
        {
            _typeface = CreateTypeface(this);
        }

        /// <summary>
        /// The typeface is rebuilt before the base call runs TryUpdate, so the update formats text
        /// with the new font.
        /// </summary>
        protected override void OnFontStyleChanged(object sender, EventArgs e)
        {
            _typeface = CreateTypeface(this);
            base.OnFontStyleChanged(sender, e);
        }
        protected override void OnUpdate()
        {
            double scaledFontSize = ScaledFontSize;

            Point position = Geometry.Position;


            // Only leftward shifts are allowed. For example, Offset -40 at Scale 1.5 moves the
            // labels 60 units left, while Offset 10 becomes 0 and leaves them in place.
            double offset = Math.Min(0, Offset);
            position.Offset(offset * Scale, 0);
            _invertAnnotation = new FormattedAnnotation(position, AlignmentEnum.Top | AlignmentEnum.Left,
            false, (Geometry.Invert) ? "INVERT" : "",
            _typeface, scaledFontSize, Foreground);

            // Same anchor point as the invert label, but with bottom alignment instead of top.
            _angleCorrectionAnnotation = new FormattedAnnotation(position, AlignmentEnum.Bottom | AlignmentEnum.Left,
            false, Geometry.AngleCorrection != 0 ? string.Format("AC {0}", Geometry.AngleCorrection) : "",
            _typeface, scaledFontSize, Foreground);
            // An angle correction of 65 uses AngleCorrctionForeground; 60 or less uses Foreground.
            if (Geometry.AngleCorrection > 60)
            {
                _angleCorrectionAnnotation.Update(_typeface, scaledFontSize,
                                                  AngleCorrctionForeground);
            }
            else
            {
                _angleCorrectionAnnotation.Update(_typeface, scaledFontSize,
                                                  Foreground);
            }

            if (_invertAnnotation != null)
            {
                _invertAnnotation.Update(_typeface, scaledFontSize, Foreground);
            }

            // GetAdornerLayer can return null while the element has no adorner layer above it, so
            // the lookup is retried on each update until it succeeds.
            if (_adornerLayer == null)
            {
                _adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if(_adornerLayer != null && _adorner == null)
                {
                    // Visibility is bound so that hiding the view also hides the labels drawn on
                    // the adorner layer.
                    var binding = new Binding
                    {
                        Source = this,
                        Path = new PropertyPath("Visibility"),
                    };
                    _adorner = new AnnotationAdornerView(this);
                    _adorner.SetBinding(VisibilityProperty, binding);
                    _adornerLayer.Add(_adorner);
                }
            }

            if (_adorner != null)
                _adorner.Update(_invertAnnotation, _angleCorrectionAnnotation);
        }

        #endregion
    }
}
