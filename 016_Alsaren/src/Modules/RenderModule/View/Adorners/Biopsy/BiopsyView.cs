using System.Windows; using System.Windows.Media; 
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using PointCollection = Alsaren.Modules.RenderModule.View.Adorners.Geometries.PointCollection;
namespace Alsaren.Modules.RenderModule.View.Adorners.Biopsy
{
    /// <summary>
    /// Draws biopsy guide lines as dots: a centre line and left and right outlines, with larger tag
    /// dots every LongSplitGaps points marking distance.
    /// </summary>
    public class BiopsyView:SychroAdornerViewBase
    {
        /// <summary>
        /// Identifies the <see cref="Region"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RegionProperty =
            DependencyProperty.Register("Region", typeof(Rect), typeof(BiopsyView),
            new FrameworkPropertyMetadata(new Rect(), FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Gets or sets the <see cref="Region"/>.
        /// </summary>
        public Rect Region
        {
            get { return (Rect)GetValue(RegionProperty); }
            set { SetValue(RegionProperty, value); }
        }



        /// <summary>
        /// Identifies the <see cref="DottedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DottedBrushProperty =
            DependencyProperty.Register("DottedBrush", typeof(Brush), typeof(BiopsyView),
            new FrameworkPropertyMetadata(DefaultValues.DefaultBrush, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="DottedRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DottedRadiusProperty =
            DependencyProperty.Register("DottedRadius", typeof(double), typeof(BiopsyView),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="CenterLinePoints"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterLinePointsProperty
           = DependencyProperty.Register("CenterLinePoints", typeof(PointCollection), typeof(BiopsyView), 
            new FrameworkPropertyMetadata(default(PointCollection),
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="LeftLinePoints"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LeftLinePointsProperty
            = DependencyProperty.Register("LeftLinePoints", typeof(PointCollection), typeof(BiopsyView),
            new FrameworkPropertyMetadata(default(PointCollection),
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="RightLinePoints"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RightLinePointsProperty
            = DependencyProperty.Register("RightLinePoints", typeof(PointCollection), typeof(BiopsyView),
            new FrameworkPropertyMetadata(default(PointCollection),
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="OutLinePen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OutLinePenProperty
            = DependencyProperty.Register("OutLinePen", typeof(Pen), typeof(BiopsyView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="CenterLinePen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterLinePenProperty
            = DependencyProperty.Register("CenterLinePen", typeof(Pen), typeof(BiopsyView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="CenterLineIntervalPen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterLineIntervalPenProperty
            = DependencyProperty.Register("CenterLineIntervalPen", typeof(Pen), typeof(BiopsyView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Identifies the <see cref="OutLineIntervalPen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OutLineIntervalPenProperty
            = DependencyProperty.Register("OutLineIntervalPen", typeof(Pen), typeof(BiopsyView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="ShowBiopsyCenterLine"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowBiopsyCenterLineProperty
            = DependencyProperty.Register("ShowBiopsyCenterLine", typeof(bool), typeof(BiopsyView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="ShowBiopsyOutLine"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowBiopsyOutLineProperty
            = DependencyProperty.Register("ShowBiopsyOutLine", typeof(bool), typeof(BiopsyView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="LongSplitGaps"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LongSplitGapsProperty
            = DependencyProperty.Register("LongSplitGaps", typeof(int), typeof(BiopsyView),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Gets or sets the number of scales among the long split line interval.
        /// </summary>
        public int LongSplitGaps
        {
            get { return (int)GetValue(LongSplitGapsProperty); }
            set { SetValue(LongSplitGapsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show biopsy out line].
        /// </summary>
        public bool ShowBiopsyOutLine
        {
            get { return (bool)GetValue(ShowBiopsyOutLineProperty); }
            set { SetValue(ShowBiopsyOutLineProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show biopsy center line].
        /// </summary>
        public bool ShowBiopsyCenterLine
        {
            get { return (bool)GetValue(ShowBiopsyCenterLineProperty); }
            set { SetValue(ShowBiopsyCenterLineProperty, value); }
        }

        /// <summary>
        /// Gets or sets the center line points.
        /// </summary>
        /// <value>
        /// The center line points.
        /// </value>
        public PointCollection CenterLinePoints
        {
            get { return (PointCollection)GetValue(CenterLinePointsProperty); }
            set { SetValue(CenterLinePointsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the left line points.
        /// </summary>
        /// <value>
        /// The left line points.
        /// </value>
        public PointCollection LeftLinePoints
        {
            get { return (PointCollection)GetValue(LeftLinePointsProperty); }
            set { SetValue(LeftLinePointsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the right line points.
        /// </summary>
        /// <value>
        /// The right line points.
        /// </value>
        public PointCollection RightLinePoints
        {
            get { return (PointCollection)GetValue(RightLinePointsProperty); }
            set { SetValue(RightLinePointsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the pen of outline interval points.
        /// </summary>
        public Pen OutLineIntervalPen
        {
            get { return (Pen)GetValue(OutLineIntervalPenProperty); }
            set { SetValue(OutLineIntervalPenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the dotted brush.
        /// </summary>
        public Brush DottedBrush
        {
            get { return (Brush)GetValue(DottedBrushProperty); }
            set { SetValue(DottedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the dotted radius.
        /// </summary>
        /// <value>
        /// The dotted radius.
        /// </value>
        public double DottedRadius
        {
            get { return (double)GetValue(DottedRadiusProperty); }
            set { SetValue(DottedRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the pen of outline.
        /// </summary>
        public Pen OutLinePen
        {
            get { return (Pen)GetValue(OutLinePenProperty); }
            set { SetValue(OutLinePenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the pen of central line.
        /// </summary>
        public Pen CenterLinePen
        {
            get { return (Pen)GetValue(CenterLinePenProperty); }
            set { SetValue(CenterLinePenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the pen of central interval line.
        /// </summary>
        public Pen CenterLineIntervalPen
        {
            get { return (Pen)GetValue(CenterLineIntervalPenProperty); }
            set { SetValue(CenterLineIntervalPenProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ShowOutLineIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowOutLineIndexProperty =
            DependencyProperty.Register("ShowOutLineIndex", typeof(int), typeof(BiopsyView), new PropertyMetadata(0));

        /// <summary>
        /// Gets or sets the index of the show out line.
        /// </summary>
        /// <value>
        /// The index of the show out line.
        /// </value>
        public int ShowOutLineIndex
        {
            get { return (int)GetValue(ShowOutLineIndexProperty); }
            set { SetValue(ShowOutLineIndexProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DistanceTagRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DistanceTagRadiusProperty =
            DependencyProperty.Register("DistanceTagRadius", typeof(double), typeof(BiopsyView), new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the radius factor of the distance tags.
        /// </summary>
        /// <value>
        /// The radius factor of the distance tags.
        /// </value>
        public double DistanceTagRadius
        {
            get { return (double)GetValue(DistanceTagRadiusProperty); }
            set { SetValue(DistanceTagRadiusProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Returns when there is no centre line. Left and right points are indexed by the same
            // i below, so they must hold at least as many points as the centre line.
            if (CenterLinePoints.Points == null || CenterLinePoints.Points.Length == 0)
            {
                return;
            }
            for (int i = 0; i < CenterLinePoints.Points.Length; i++)
            {
                var linePan = CenterLinePen;
                var outPan = OutLinePen;
                var radius = 1.0;
                // Every LongSplitGaps-th point except the first uses the interval pens and the tag
                // radius; with LongSplitGaps 5, points 5, 10, 15 and so on are tags. Zero or less
                // disables tags.
                if (i != 0 && LongSplitGaps > 0 && i % LongSplitGaps == 0)
                {
                    linePan = CenterLineIntervalPen;
                    outPan = OutLineIntervalPen;
                    radius = DistanceTagRadius;
                }

                // When both lines are shown, the outline starts only from ShowOutLineIndex; with
                // the centre line hidden, the outline is drawn over its whole length.
                if (ShowBiopsyOutLine && ((i >= ShowOutLineIndex) || !ShowBiopsyCenterLine))
                {
                    // Dots outside the vertical span of Region are skipped, so the guide stays
                    // within the image area.
                    if (LeftLinePoints[i].Y >= Region.Top && LeftLinePoints[i].Y <= Region.Bottom)
                    {
                        // The dot is filled with the pen's own brush, and its radius is
                        // DottedRadius scaled by 1 for normal dots or by DistanceTagRadius for
                        // tags.
                        drawingContext.DrawEllipse(outPan.Brush, outPan, LeftLinePoints[i], DottedRadius * radius,
                            DottedRadius * radius);
                    }
                    if (RightLinePoints[i].Y >= Region.Top && RightLinePoints[i].Y <= Region.Bottom)
                    {
                        drawingContext.DrawEllipse(outPan.Brush, outPan, RightLinePoints[i], DottedRadius * radius,
                            DottedRadius * radius);
                    }
                }

                if (ShowBiopsyCenterLine)
                {
                    if (CenterLinePoints[i].Y >= Region.Top && CenterLinePoints[i].Y <= Region.Bottom)
                    {
                        drawingContext.DrawEllipse(linePan.Brush, linePan, CenterLinePoints[i], DottedRadius * radius,
                            DottedRadius * radius);
                    }
                }
            }
        }
    }
}
