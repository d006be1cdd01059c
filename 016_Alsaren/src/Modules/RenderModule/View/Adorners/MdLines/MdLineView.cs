/*
 * Draws a measurement line with sample-volume ticks, sub-volume ticks and an angle-correction line
 * as a synchronized adorner over an MdLineGeometry. OnUpdate builds two stream geometries from the
 * geometry, Scale and the pens, and widens them into filled outlines. It stores those outlines in
 * two reused intersect-mode CombinedGeometry fields, clipped to the image and viewport boundaries
 * when both exist. OnRender then strokes those fields, and it draws the angle line only when
 * AngleCorrect is nonzero. The optional MAM end marker depends on a view model read from an
 * ancestor ItemsControl, so it appears only when OnUpdate runs while the view is inside one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.RenderModule.View.Adorners.MdLines
{
    public class MdLineView : SychroAdornerViewBase<MdLineGeometry>
    {
        #region Overrides of SynchronizedAdornerViewBase

        /// <summary>
        /// Ticks at the sample volume start and end, kept from the last OnUpdate; they are not
        /// refreshed when OnUpdate exits early.
        /// </summary>
        private Line _sampleVolumeLine1;
        private Line _sampleVolumeLine2;
        /// <summary>
        /// Line through the sample volume midpoint, rebuilt on each full OnUpdate and drawn through
        /// _angleCorrect.
        /// </summary>
        private Line _angleCorrectLine;
        /// <summary>
        /// Reused for every render; OnUpdate only swaps its two operands, and in Intersect mode
        /// giving both operands the same shape yields that shape unchanged.
        /// </summary>
        private readonly CombinedGeometry _mdLine = new CombinedGeometry() { GeometryCombineMode = GeometryCombineMode.Intersect };
        private readonly CombinedGeometry _angleCorrect = new CombinedGeometry() { GeometryCombineMode = GeometryCombineMode.Intersect };


        /// <summary>
        /// Length of the ticks at each sub-volume end, defaulting to 4; unlike SampleVolumeLength
        /// it is passed to GetVolumeLine without being multiplied by Scale.
        /// </summary>
        public int SubVolumeLength
        {
            get
            {
                return (int)GetValue(SubVolumeLengthProperty);
            }
            set
            {
                SetValue(SubVolumeLengthProperty, value);
            }
        }

        public static readonly DependencyProperty SubVolumeLengthProperty =
            DependencyProperty.Register("SubVolumeLength", typeof(int), typeof(MdLineView),
                new PropertyMetadata(4));


        /// <summary>
        /// Pen for the angle-correction line; OnUpdate does nothing while it is null because the
        /// widening step needs it.
        /// </summary>
        public Pen AngleCorrectPen
        {
            get { return (Pen)GetValue(AngleCorrectPenProperty); }
            set
            {

                SetValue(AngleCorrectPenProperty, value);
            }
        }

        /// <summary>
        /// AffectsRender schedules a redraw when the pen is replaced.
        /// </summary>
        public static readonly DependencyProperty AngleCorrectPenProperty =
            DependencyProperty.Register("AngleCorrectPen", typeof(Pen), typeof(MdLineView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Length of the angle-correction line before scaling; OnUpdate multiplies it by Scale
        /// without rounding.
        /// </summary>
        public int AngleCorrectLength
        {
            get
            {
                return (int)GetValue(AngleCorrectLengthProperty);
            }
            set
            {
                SetValue(AngleCorrectLengthProperty, value);
            }
        }

        public static readonly DependencyProperty AngleCorrectLengthProperty =
            DependencyProperty.Register("AngleCorrectLength", typeof(int), typeof(MdLineView),
                new FrameworkPropertyMetadata(0, OnProperyChaned));



        /// <summary>
        /// Tick length at the sample volume ends before scaling; OnUpdate scales it and truncates
        /// to int, e.g. 10 at Scale 1.25 gives 12.
        /// </summary>
        public int SampleVolumeLength
        {
            get
            {
                return (int)GetValue(SampleVolumeLengthProperty);
            }
            set
            {
                SetValue(SampleVolumeLengthProperty, value);
            }
        }

        public static readonly DependencyProperty SampleVolumeLengthProperty =
            DependencyProperty.Register("SampleVolumeLength", typeof(int), typeof(MdLineView),
                new FrameworkPropertyMetadata(0, OnProperyChaned));



        protected override void OnUpdate()
        {
            // Exits while either pen is missing or the view is hidden; the combined geometries
            // then keep the shapes from the last full update.
            if (Pen == null || AngleCorrectPen == null || Visibility != Visibility.Visible) return;

            var sampleLength = (int)(SampleVolumeLength * Scale);
            var angleCorLength = AngleCorrectLength * Scale;

            // Both sample ticks come from GetVolumeLine, built from the Start–End direction at
            // each end of the sample volume.
            _sampleVolumeLine1 = GetVolumeLine(Geometry.SampleVolume.Start, sampleLength);
            _sampleVolumeLine2 = GetVolumeLine(Geometry.SampleVolume.End, sampleLength);
            var startPoint = Geometry.SampleVolume.Start;
            var endPoint = Geometry.SampleVolume.End;
            var midpoint = new Point((startPoint.X + endPoint.X) / 2, (startPoint.Y + endPoint.Y) / 2);
            // The angle line is centred on the sample volume midpoint, e.g. start (0,0) and end
            // (10,4) give (5,2), and its angle argument is 270 minus Geometry.AngleCorrect.
            _angleCorrectLine = SpatialRelations.GetPerpendicularLine(startPoint, endPoint, midpoint, midpoint,
                angleCorLength, 270 - Geometry.AngleCorrect);

            var mdLineGeometry = new StreamGeometry();
            var angleCorrect = new StreamGeometry();


            using (var ctx = mdLineGeometry.Open())
            {
                // Two separate figures cover the parts of the main line outside the sample volume,
                // leaving a gap between SampleVolume.Start and SampleVolume.End.
                ctx.BeginFigure(Geometry.Start, true, true);
                ctx.LineTo(Geometry.SampleVolume.Start, true, true);
                ctx.BeginFigure(Geometry.SampleVolume.End, true, true);
                ctx.LineTo(Geometry.End, true, true);
                MdLineViewModel vm = null;
                // The view model is the DataContext of the ItemsControl returned by
                // GetParentObject; with none, or with another type, vm stays null and the MAM
                // marker is skipped.
                var itemsControl = this.GetParentObject<ItemsControl>();
                if (itemsControl != null)
                {
                    vm = itemsControl.DataContext as MdLineViewModel;
                }

                ctx.BeginFigure(_sampleVolumeLine1.StartPoint, true, true);
                ctx.LineTo(_sampleVolumeLine1.EndPoint, true, true);
                ctx.BeginFigure(_sampleVolumeLine2.StartPoint, true, true);
                ctx.LineTo(_sampleVolumeLine2.EndPoint, true, true);
                // Each sub-volume gets a tick at both of its ends; a null or empty array adds
                // nothing.
                if (Geometry.SubVolumes != null && Geometry.SubVolumes.Length != 0)
                {
                    foreach (var volume in Geometry.SubVolumes)
                    {
                        var temp1 = GetVolumeLine(volume.Start, SubVolumeLength);
                        var temp2 = GetVolumeLine(volume.End, SubVolumeLength);
                        ctx.BeginFigure(temp1.StartPoint, true, true);
                        ctx.LineTo(temp1.EndPoint, true, true);
                        ctx.BeginFigure(temp2.StartPoint, true, true);
                        ctx.LineTo(temp2.EndPoint, true, true);
                    }
                }


                // MAM lines get an extra path from one point of the line returned by
                // GetPerpendicularLine at Geometry.End, through Geometry.End, to its other point.
                if (vm != null && vm.IsMAMSampleLine)
                {
                    var temp =
                        SpatialRelations.GetPerpendicularLine(Geometry.Start, Geometry.End, Geometry.End, 10,
                            Geometry.End, 10);
                    // This figure is neither filled nor closed, so only its two arms are stroked.
                    ctx.BeginFigure(temp.StartPoint, false, false);
                    ctx.LineTo(Geometry.End, true, true);
                    ctx.LineTo(temp.EndPoint, true, true);


                }
            }
            using (var ctx = angleCorrect.Open())
            {
                ctx.BeginFigure(_angleCorrectLine.StartPoint, true, true);
                ctx.LineTo(_angleCorrectLine.EndPoint, true, true);

            }

            // Widening turns each stroke into an area as wide as the pen; an open line has no area
            // of its own, so intersecting it with the boundaries directly would leave nothing to
            // draw.
            var widentenedMdLine = mdLineGeometry.GetWidenedPathGeometry(Pen);
            var widentenedAngleCorrect = angleCorrect.GetWidenedPathGeometry(AngleCorrectPen);
            // Without both boundaries, each combined geometry intersects the widened outline with
            // itself, so it is drawn unclipped.
            if (ImageBoundary == null || ViewPortBoundary == null)
            {
                _mdLine.Geometry1 = widentenedMdLine;
                _mdLine.Geometry2 = widentenedMdLine;
                _angleCorrect.Geometry1 = widentenedAngleCorrect;
                _angleCorrect.Geometry2 = widentenedAngleCorrect;
            }
            else
            {
                // The drawable region is the overlap of the image boundary and the viewport
                // boundary; both outlines are cut to it.
                var intersectedGeometry = new CombinedGeometry()
                {
                    GeometryCombineMode = GeometryCombineMode.Intersect,
                    Geometry1 = ImageBoundary,
                    Geometry2 = ViewPortBoundary
                };


                _mdLine.Geometry1 = widentenedMdLine;
                _mdLine.Geometry2 = intersectedGeometry;
                _angleCorrect.Geometry1 = widentenedAngleCorrect;
                _angleCorrect.Geometry2 = intersectedGeometry;

            }
        }


        /// <summary>
        /// Returns the line that SpatialRelations.GetPerpendicularLine builds from the Start–End
        /// direction at the given point with the given length; used for both sample and sub-volume
        /// ticks.
        /// </summary>
        private Line GetVolumeLine(Point point, int length)
        {
            return SpatialRelations.GetPerpendicularLine(Geometry.Start, Geometry.End, point,
                point, length);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Visibility == Visibility.Visible)
            {
                // A transparent fill, unlike a null brush, makes the inside of the widened outline
                // respond to hit testing.
                drawingContext.DrawGeometry(Brushes.Transparent, Pen, _mdLine);
                // A zero AngleCorrect hides the angle line even though OnUpdate still builds it.
                if (Math.Abs(Geometry.AngleCorrect - 0) > double.Epsilon)
                {
                    drawingContext.DrawGeometry(Brushes.Transparent, AngleCorrectPen, _angleCorrect);
                }

            }
        }

        #endregion
    }
}
