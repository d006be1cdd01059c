/*
 * Two one-way multi-value converters, each usable directly in XAML as a markup extension.
 * GeometryTransformExtension takes an adorner geometry and a Matrix and returns a new geometry of
 * the same kind with its points mapped through the matrix. It chooses the per-type method from a
 * dictionary keyed on the exact runtime type, and MatrixExtension supplies the collection helpers
 * those methods call. RectRelativeTransformExtension places a scaled rect inside a container from
 * a relative position and an X offset. Each ProvideValue returns one instance cached per thread,
 * so every XAML use on a thread shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Data;
using Alsaren.Models.Base.Functions;
using Alsaren.Infrastructure.Collections;
using Alsaren.DataTypes;
using GeometriesRectangle = Alsaren.Modules.RenderModule.View.Adorners.Geometries.Rectangle;

namespace Alsaren.Modules.RenderModule.View.Extensions
{
    public class GeometryTransformExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// ThreadStatic gives each thread its own cached converter; the first ProvideValue on a
        /// thread creates it.
        /// </summary>
        [ThreadStatic]
        private static GeometryTransformExtension _converter;
        /// <summary>
        /// Keyed on exact type, so a subclass of a registered geometry finds no entry.
        /// </summary>
        private readonly Dictionary<Type, Func<IAdornerGeometry, Matrix, IAdornerGeometry>> _transformMethos = new Dictionary<Type, Func<IAdornerGeometry, Matrix, IAdornerGeometry>>();

        public GeometryTransformExtension()
        {
            _transformMethos.Add(typeof (Adorners.Geometries.Line), TransformLine);
            _transformMethos.Add(typeof (GeometriesRectangle), TransformRectangle);
            _transformMethos.Add(typeof (Adorners.Geometries.Sector), TransformSector);
            _transformMethos.Add(typeof (Adorners.Geometries.PointCollection), TransformPointCollection);
            _transformMethos.Add(typeof (Adorners.Geometries.ScaleBarGeometry), TransformScaleBarPointCollection);
            _transformMethos.Add(typeof (Adorners.Geometries.DopplerAnnotationPoint), TransformDopplerAnnotationPoint);
            _transformMethos.Add(typeof (DopplerTraceGeometry), TransformDopplerTrace);
            _transformMethos.Add(typeof (Adorners.Geometries.MdLineGeometry), TransformMdLine);
            _transformMethos.Add(typeof (Adorners.Geometries.TgcBarGeometry), TransformTgcBarPointCollection);
            _transformMethos.Add(typeof(Adorners.Geometries.ECGTraceGeometry), TransformECGTraceGeometry);
            _transformMethos.Add(typeof(Modules.RenderModule.View.Adorners.Geometries.VirtualSector), TransformVirtualSectorGeometry);
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Needs at least two values, a geometry first and a Matrix second; extra values are
            // ignored. Anything else yields UnsetValue, which makes the binding fall back to its
            // fallback value.
            if (!(values != null && values.Length >= 2 && values[0] is IAdornerGeometry && values[1] is Matrix))
            {
                return global::System.Windows.DependencyProperty.UnsetValue;
            }

            var type = values[0].GetType();
            // The Dictionary indexer throws KeyNotFoundException for a geometry type that is not
            // registered in the constructor.
            var transformFunc = _transformMethos[type];

            return transformFunc((IAdornerGeometry) values[0], (Matrix) values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The service provider is ignored; the thread's shared instance is returned, built on
            // the first call.
            return _converter ?? (_converter = new GeometryTransformExtension());
        }

        private IAdornerGeometry TransformLine(IAdornerGeometry geometry, Matrix matrix)
        {
            var line = (Adorners.Geometries.Line) geometry;
            // Both endpoints pass through the matrix, including its translation, and a new Line is
            // returned.
            return new Adorners.Geometries.Line(matrix.Transform(line.StartPoint), matrix.Transform(line.EndPoint));
        }

        private IAdornerGeometry TransformRectangle(IAdornerGeometry geometry, Matrix matrix)
        {
            var rect = (GeometriesRectangle) geometry;
            // The Empty rectangle is returned as is. Otherwise each corner is mapped separately,
            // so under rotation or shear the result is a general quadrilateral; RoiType is copied.
            if (rect.Equals(GeometriesRectangle.Empty)) return rect;
            return new GeometriesRectangle(matrix.Transform(rect.TopLeft), matrix.Transform(rect.TopRight), matrix.Transform(rect.BottomLeft), matrix.Transform(rect.BottomRight), rect.RoiType);
        }

        private IAdornerGeometry TransformSector(IAdornerGeometry geometry, Matrix matrix)
        {
            var sector = (Adorners.Geometries.Sector) geometry;
            if (sector.Equals(Adorners.Geometries.Sector.Empty)) return sector;
            // Corners map as points. Each radius maps as the vector (0, r), so translation is
            // ignored and only the matrix's Y column sets the length. Example: scale (2, 3) turns
            // radius 10 into (0, 30), length 30; under a pure 90-degree rotation the length stays
            // 10.
            return new Adorners.Geometries.Sector(
                matrix.Transform(sector.TopLeft), matrix.Transform(sector.TopRight),
                matrix.Transform(sector.BottomLeft), matrix.Transform(sector.BottomRight),
                matrix.Transform(new Vector(0, sector.TopRadius)).Length,
                matrix.Transform(new Vector(0, sector.BottomRadius)).Length,
                sector.InvertDirection, sector.RoiType);
        }

        private IAdornerGeometry TransformPointCollection(IAdornerGeometry geometry, Matrix matrix)
        {
            var pointCollection = (Adorners.Geometries.PointCollection) geometry;
            // A null or empty point array gives an empty array rather than failing.
            return new Adorners.Geometries.PointCollection(matrix.TransformTo(pointCollection.Points));
        }

        private IAdornerGeometry TransformScaleBarPointCollection(IAdornerGeometry geometry, Matrix matrix)
        {
            var scaleBarGeometry = (Adorners.Geometries.ScaleBarGeometry) geometry;
            int pointCount = scaleBarGeometry.Points.Length;
            var targetPoints = new Adorners.Geometries.ScaleBarPoint[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                // Only the tick position is mapped; the long-split flag and the description are
                // copied unchanged.
                targetPoints[i] = new Adorners.Geometries.ScaleBarPoint(matrix.Transform(scaleBarGeometry[i].Position), scaleBarGeometry[i].IsLongSplit, scaleBarGeometry[i].Description);
            }

            // A zero-length wall filter line is treated as absent, and the geometry is rebuilt
            // without one.
            if (!Adorners.Geometries.SpatialRelations.Length(scaleBarGeometry.WallFilterLine).Equals(0))
            {
                return new Adorners.Geometries.ScaleBarGeometry(targetPoints, scaleBarGeometry.ScaleBarType,
                    (Adorners.Geometries.Line) TransformLine(scaleBarGeometry.WallFilterLine, matrix));
            }

            return new Adorners.Geometries.ScaleBarGeometry(targetPoints, scaleBarGeometry.ScaleBarType);
        }

        /// <summary>
        /// 转换TGC标尺上的点的坐标
        /// </summary>
        private IAdornerGeometry TransformTgcBarPointCollection(IAdornerGeometry geometry, Matrix matrix)
        {
            var tgcBarGeometry = (Adorners.Geometries.TgcBarGeometry) geometry;
            int pointCount = tgcBarGeometry.Points.Length;
            var targetPoints = new Adorners.Geometries.TgcBarPoint[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                // Only Y comes from the matrix; X is copied from the source. Example: Y scale 2
                // with offset 10 maps (5, 20) to (5, 50).
                targetPoints[i] = new Adorners.Geometries.TgcBarPoint(new Point(tgcBarGeometry[i].Position.X, matrix.Transform(tgcBarGeometry[i].Position).Y));
            }

            return new Adorners.Geometries.TgcBarGeometry(targetPoints);
        }

        private IAdornerGeometry TransformDopplerAnnotationPoint(IAdornerGeometry geometry, Matrix matrix)
        {
            var annotationPoint = (Adorners.Geometries.DopplerAnnotationPoint) geometry;
            // The position is mapped; Invert and AngleCorrection are copied.
            return new Adorners.Geometries.DopplerAnnotationPoint(matrix.Transform(annotationPoint.Position), annotationPoint.Invert, annotationPoint.AngleCorrection);
        }

        private IAdornerGeometry TransformDopplerTrace(IAdornerGeometry geometry, Matrix matrix)
        {
            // Read through the interface. A geometry that does not implement it produces an empty
            // DopplerTraceGeometry instead of an exception.
            var dopplerTrace = geometry as IDopplerTraceGeometry;
            if (dopplerTrace != null)
            {
                IReadableList<DPoint> newMaxCurve = matrix.TransformTo(dopplerTrace.MaxTraceLine);
                IReadableList<DPoint> newMeanCurve = matrix.TransformTo(dopplerTrace.MeanTraceLine);
                IReadableList<CardiacCycle> cardiacCycles = matrix.TransformTo(dopplerTrace.CardiacCycles);
                // The curves and cycles are new lists from MatrixExtension; trace type and average
                // heart cycle are copied.
                return new DopplerTraceGeometry(dopplerTrace.TraceType, dopplerTrace.AvgHeartCycle, newMaxCurve, newMeanCurve, cardiacCycles, false);
            }

            return new DopplerTraceGeometry();
        }

        private IAdornerGeometry TransformMdLine(IAdornerGeometry geometry, Matrix matrix)
        {
            var mdLineGeometry = (Adorners.Geometries.MdLineGeometry) geometry;

            var newStart = matrix.Transform(mdLineGeometry.Start);
            var newEnd = matrix.Transform(mdLineGeometry.End);
            // The line ends, the sample volume ends and each sub-volume's ends are all mapped;
            // AngleCorrect is copied.
            var newSample = new Adorners.Geometries.Volume(matrix.Transform(mdLineGeometry.SampleVolume.Start),
                matrix.Transform(mdLineGeometry.SampleVolume.End));

            return new Adorners.Geometries.MdLineGeometry(newStart, newEnd, newSample, mdLineGeometry.SubVolumes
                .Select(volume => new Adorners.Geometries.Volume(matrix.Transform(volume.Start), matrix.Transform(volume.End))).ToArray(), mdLineGeometry.AngleCorrect);
        }

        private IAdornerGeometry TransformECGTraceGeometry(IAdornerGeometry geometry, Matrix matrix)
        {
            var ecgTraceGemoetry = (Adorners.Geometries.ECGTraceGeometry) geometry;
            // Without trace points, a fixed placeholder geometry built from an empty point array
            // and constant values is returned.
            if (ecgTraceGemoetry.TracePoints != null)
            {
                var newPoint = matrix.TransformTo(ecgTraceGemoetry.TracePoints);
                var newTrig = matrix.TransformTo(ecgTraceGemoetry.TrigPositions);
                // The baseline is a Y value, so it is mapped as the point (0, BaseLine) and only Y
                // is kept, translation included. Example: Y scale 2 with offset 10 turns baseline
                // 5 into 20. Frame index, heart rate and cine range are copied.
                var newBaseLine = matrix.Transform(new Point(0, ecgTraceGemoetry.BaseLine)).Y;
                return new Adorners.Geometries.ECGTraceGeometry(newPoint, newBaseLine, ecgTraceGemoetry.CurrentFrameIndex,ecgTraceGemoetry.HeartRate,ecgTraceGemoetry.CineStart, ecgTraceGemoetry.CineEnd, newTrig);
            }

            return new Adorners.Geometries.ECGTraceGeometry(new Point[0], -1, -1, 0, -1, -1, null);
        }

        private IAdornerGeometry TransformVirtualSectorGeometry(IAdornerGeometry geometry, Matrix matrix)
        {
            var virtualSectorGeometry = (Modules.RenderModule.View.Adorners.Geometries.VirtualSector)geometry;
            // ToArray gives fresh arrays, because Matrix.Transform(Point[]) below rewrites its
            // argument in place and returns nothing.
            var topLines = virtualSectorGeometry.TopLeftToTopRight.ToArray();
            var bottomLines = virtualSectorGeometry.BottomRightToBottomLeft.ToArray();
            matrix.Transform(topLines);
            matrix.Transform(bottomLines);
            return new Adorners.Geometries.VirtualSector(
                matrix.Transform(virtualSectorGeometry.TopLeft),
                matrix.Transform(virtualSectorGeometry.TopRight),
                matrix.Transform(virtualSectorGeometry.BottomLeft),
                matrix.Transform(virtualSectorGeometry.BottomRight),
                topLines,
                bottomLines);
        }
    }

    /// <summary>
    /// Helpers that build new collections of mapped points without touching their input; null or
    /// empty input gives an empty result.
    /// </summary>
    internal static class MatrixExtension
    {
        public static Point[] TransformTo(this Matrix matrix, Point[] sourcePoints)
        {
            if (sourcePoints == null || sourcePoints.Length == 0) return new Point[0];
            var points = new Point[sourcePoints.Length];
            for (var i = 0; i < sourcePoints.Length; i++)
            {
                points[i] = matrix.Transform(sourcePoints[i]);
            }
            return points;
        }

        public static IReadableList<DPoint> TransformTo(this Matrix matrix, IReadableList<DPoint> sourcePoints)
        {
            // A new NotificationList is returned even when the source is null.
            var points = new NotificationList<DPoint>();
            if (sourcePoints != null && sourcePoints.Count != 0)
            {
                for (var i = 0; i < sourcePoints.Count; i++) points.Add(matrix.Transform(sourcePoints[i]));
            }
            return points;
        }

        public static IReadableList<CardiacCycle> TransformTo(this Matrix matrix, IReadableList<CardiacCycle> sourceCycles)
        {
            var cycles = new NotificationList<CardiacCycle>();
            if (sourceCycles != null && sourceCycles.Count != 0)
            {
                for (var i = 0; i < sourceCycles.Count; i++)
                {
                    var item = sourceCycles[i];
                    // All four points of a cycle are mapped, and its Index is kept.
                    cycles.Add(new CardiacCycle(
                        matrix.Transform(item.SystoleStart), 
                        matrix.Transform(item.DiastoleEnd), 
                        matrix.Transform(item.PeakSystolic),
                        matrix.Transform(item.MinimumAbsoluteVelocity),
                        item.Index));
                }
            }
            return cycles;
        }
    }


    /// <summary>
    /// 多值转换器，values[0] 表示相对容器的位置比例，values[1] 表示矩形区域Rect，values[2] 表示容器区域，
    /// values[3] 表示缩放比例，values[4] 表示X方向的偏移量
    /// </summary>
    public class RectRelativeTransformExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Per-thread cached instance, handed out by ProvideValue in the same way as
        /// GeometryTransformExtension.
        /// </summary>
        [ThreadStatic]
        private static RectRelativeTransformExtension _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new RectRelativeTransformExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Requires exactly five values, with a Point first and two Rects next; anything else
            // falls through to UnsetValue.
            if (values != null && values.Length == 5 && values[0] is Point && values[1] is Rect && values[2]is Rect)
            {
                double scale;
                double offset;
                // Scale and offset are read from their text under invariant culture, so any value
                // whose text parses as a number is accepted; a failed parse gives UnsetValue.
                bool scaleResult = double.TryParse(values[3].ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out scale);
                bool offsetResult = double.TryParse(values[4].ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out offset);
                if (scaleResult && offsetResult)
                {
                    var relativeSpace = (Point)values[0];
                    var rect = (Rect)values[1];
                    var container = (Rect)values[2];
                    // The relative point picks a fraction of the container size, the rect is
                    // scaled about the origin, and the offset shifts X only. Example: container
                    // 1000x600, relative point (0.1, 0.2), rect (50, 30, 100, 40), scale 2 and
                    // offset 20 give X 100+100-20=180, Y 120+60=180, width 200 and height 80.
                    var display = new Rect(
                        container.Width * relativeSpace.X + rect.Left * scale - offset,
                        container.Height * relativeSpace.Y  + rect.Top * scale,
                        rect.Width * scale,
                        rect.Height * scale);
                    return display;
                }
               
            }
            return global::System.Windows.DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; a two-way binding that writes back throws here.
            throw new NotSupportedException();
        }
    }

    
    
}
