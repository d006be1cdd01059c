/*
 * Draws a scale bar: long and short tick marks, an optional wall-filter shape and text labels. On
 * update, FormattedScaleBar is refilled through ScaleBarHelper from the Geometry, the parent width
 * and tick lengths and font size scaled by Scale capped at 1. On render, pen thicknesses are
 * scaled by the uncapped Scale on cloned pens. Labels near the top or bottom edge are nudged
 * inward. The typeface is cached and rebuilt only when the font style changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    public class ScaleBarView : SychroAdornerViewBase<ScaleBarGeometry>
    {
        public static readonly DependencyProperty LongSplitPenProperty = DependencyProperty.Register("LongSplitPen", typeof(Pen), typeof(ScaleBarView),
                                                                                                     new FrameworkPropertyMetadata(DefaultValues.DefaultPen, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Tick lengths in device units before scaling; a change triggers OnProperyChaned rather
        /// than only a redraw.
        /// </summary>
        public static readonly DependencyProperty LongSplitLengthProperty = DependencyProperty.Register("LongSplitLength", typeof(int), typeof(ScaleBarView),
                                                                                                        new UIPropertyMetadata(0, OnProperyChaned));

        public static readonly DependencyProperty ShortSplitPenProperty = DependencyProperty.Register("ShortSplitPen", typeof(Pen), typeof(ScaleBarView),
                                                                                                      new FrameworkPropertyMetadata(DefaultValues.DefaultPen, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ShortSplitLengthProperty = DependencyProperty.Register("ShortSplitLength", typeof(int), typeof(ScaleBarView),
                                                                                                         new UIPropertyMetadata(0, OnProperyChaned));

        public static readonly DependencyProperty WallFilterBrushProperty = DependencyProperty.Register("WallFilterBrush", typeof(Brush), typeof(ScaleBarView),
                                                                                                        new FrameworkPropertyMetadata(DefaultValues.DefaultFontBrush, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty WallFilterBorderPenProperty = DependencyProperty.Register("WallFilterBorderPen", typeof(Pen), typeof(ScaleBarView),
                                                                                                            new FrameworkPropertyMetadata(DefaultValues.DefaultPen, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Width reserved at the right of the parent area, shrunk by the same scale as the ticks.
        /// </summary>
        private const double TissueVerticalScalebarOffset = 75;

        /// <summary>
        /// Filled by ScaleBarHelper on update and read by OnRender; created once and refilled in
        /// place.
        /// </summary>
        private readonly FormattedScaleBar _formattedScaleBar = new FormattedScaleBar();

        /// <summary>
        /// Cached so updates do not rebuild the typeface each time.
        /// </summary>
        private Typeface _typeface;

        public ScaleBarView()
        {
            _typeface = CreateTypeface(this);
        }

        public Pen WallFilterBorderPen
        {
            get { return (Pen)GetValue(WallFilterBorderPenProperty); }

            set { SetValue(WallFilterBorderPenProperty, value); }
        }

        public Brush WallFilterBrush
        {
            get { return (Brush)GetValue(WallFilterBrushProperty); }

            set { SetValue(WallFilterBrushProperty, value); }
        }

        public Pen LongSplitPen
        {
            get { return (Pen)GetValue(LongSplitPenProperty); }
            set { SetValue(LongSplitPenProperty, value); }
        }

        public int LongSplitLength
        {
            get { return (int)GetValue(LongSplitLengthProperty); }
            set { SetValue(LongSplitLengthProperty, value); }
        }

        public Pen ShortSplitPen
        {
            get { return (Pen)GetValue(ShortSplitPenProperty); }
            set { SetValue(ShortSplitPenProperty, value); }
        }

        public int ShortSplitLength
        {
            get { return (int)GetValue(ShortSplitLengthProperty); }
            set { SetValue(ShortSplitLengthProperty, value); }
        }

        /// <summary>
        /// Returns the requested size unchanged, so no coercion is applied to this view's font
        /// size.
        /// </summary>
        protected override object OnFontSizeCoerceValueCallback(double basevalue)
        {
            return basevalue;
        }

        protected override void OnFontStyleChanged(object sender, EventArgs e)
        {
            // The cached typeface would otherwise keep the old style.
            _typeface = CreateTypeface(this);

            base.OnFontStyleChanged(sender, e);
        }

        protected override void OnUpdate()
        {
            // Capped at 1 so ticks, offset and font shrink when zoomed out but never grow past
            // their set sizes.
            var sizeScale = Math.Min(Scale, 1);
            _formattedScaleBar.UpdateFontStyle(_typeface, ScaledFontSize, Foreground);

            var boundaryOffset = CoerciveOffset;

            // Rounded up so a tick never scales below its nearest whole length. For example,
            // LongSplitLength 9 at scale 0.5 gives Ceiling(4.5) = 5.
            var longSplitLength = (int)Math.Ceiling(LongSplitLength * sizeScale);

            var shortSplitLength = (int)Math.Ceiling(ShortSplitLength * sizeScale);

            // Available width is the parent width minus the scaled offset and the boundary offset:
            // width 800, scale 0.5 and offset 10 give 800 - 37.5 - 10 = 752.5. The font size is
            // never below MinFontSize.
            ScaleBarHelper.UpdateFormattedScaleBar(ParentAreaActualWidth - TissueVerticalScalebarOffset * sizeScale - boundaryOffset, _formattedScaleBar, Geometry, longSplitLength, shortSplitLength,
                                                _typeface, Math.Max(MinFontSize, FontSize * sizeScale), Foreground);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The uncapped Scale is used here, unlike OnUpdate, so pen thickness can grow above
            // its set value.
            var sizeScale = Scale;
            if (_formattedScaleBar != null)
            {
                if (!_formattedScaleBar.LongSplits.IsEmpty())
                {
                    // Cloned so scaling the thickness does not change the pen stored in the
                    // property, which may be the shared default.
                    var newLongSplitPen = LongSplitPen.Clone();
                    newLongSplitPen.Thickness = newLongSplitPen.Thickness * sizeScale;
                    drawingContext.DrawGeometry(Brushes.Transparent, newLongSplitPen, _formattedScaleBar.LongSplits);
                }

                if (!_formattedScaleBar.ShortSplits.IsEmpty())
                {
                    var shortSplitPen = ShortSplitPen.Clone();
                    shortSplitPen.Thickness = shortSplitPen.Thickness * sizeScale;
                    drawingContext.DrawGeometry(Brushes.Transparent, shortSplitPen, _formattedScaleBar.ShortSplits);
                }

                // No wall-filter geometry means that part is skipped; it is filled with
                // WallFilterBrush and bordered with the scaled pen.
                if (_formattedScaleBar.WallFilterGeometry != null)
                {
                    var wallFilterPen = WallFilterBorderPen.Clone();

                    wallFilterPen.Thickness = wallFilterPen.Thickness * sizeScale;
                    drawingContext.DrawGeometry(WallFilterBrush, wallFilterPen, _formattedScaleBar.WallFilterGeometry);
                }

                if (_formattedScaleBar.SplitAnnotations.Count > 0)
                {
                    foreach (var label in _formattedScaleBar.SplitAnnotations)
                    {
                        // Null or empty labels are skipped so that only real annotations are
                        // drawn.
                        if (label == null || label.IsEmpty) continue;

                        var labelPos = label.Position;
                        // Labels within 10 of the top move down 5, and labels within 10 of the
                        // bottom move up 5. For example, with height 400, Y 395 becomes 390.
                        if (labelPos.Y < 10) labelPos.Y += 5;
                        else if (labelPos.Y > ParentAreaActualHeight - 10) labelPos.Y -= 5;
                        drawingContext.DrawText(label.FormattedText, labelPos);
                    }
                }
            }
        }
    }
}
