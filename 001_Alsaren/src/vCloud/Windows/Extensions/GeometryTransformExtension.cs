/*
 * Maps an adorner geometry through a Matrix for display, as a multi-value converter used from
 * XAML. Convert picks a transform function from a dictionary keyed by the geometry's exact runtime
 * type. Each function builds a new geometry from transformed points, and the TransformTo
 * extensions handle point lists and cardiac cycles. ProvideValue hands out one converter per
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using Alsaren.Models.Base.Functions;
using PointCollection = Alsaren.Modules.RenderModule.View.Adorners.Geometries.PointCollection;

namespace vCloud.Windows.Extensions
{
    public class GeometryTransformExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// The constructor fills this with four types. Lookup uses the exact runtime type, so a
        /// subclass of a registered type is not found.
        /// </summary>
        private readonly Dictionary<Type, Func<IAdornerGeometry, Matrix, IAdornerGeometry>> _transformMethos =
            new Dictionary<Type, Func<IAdornerGeometry, Matrix, IAdornerGeometry>>();

        /// <summary>
        /// ThreadStatic gives each thread its own cached converter, created on the first
        /// ProvideValue call on that thread.
        /// </summary>
        [ThreadStatic]
        private static GeometryTransformExtension _converter;//线程静态变量

        public GeometryTransformExtension()
        {
            _transformMethos.Add(typeof(Line), TransformLine);
            _transformMethos.Add(typeof(PointCollection), TransformPointCollection);
            _transformMethos.Add(typeof(DopplerAnnotationPoint), TransformDopplerAnnotationPoint);
            _transformMethos.Add(typeof(DopplerTraceGeometry), TransformDopplerTrace);
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values[0] must be an IAdornerGeometry and values[1] a Matrix. Otherwise UnsetValue
            // is returned, so the binding uses its fallback or default value.
            if (values == null || values.Length < 2 || !(values[0] is IAdornerGeometry) || !(values[1] is Matrix))
            {
                return DependencyProperty.UnsetValue;
            }

            var geometryType = values[0].GetType();
            // An IAdornerGeometry whose exact type is not one of the four registered makes the
            // dictionary indexer throw KeyNotFoundException.
            return _transformMethos[geometryType].Invoke((IAdornerGeometry)values[0], (Matrix)values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private IAdornerGeometry TransformLine(IAdornerGeometry geometry, Matrix matrix)
        {
            var line = (Line)geometry;
            return new Line(matrix.Transform(line.StartPoint), matrix.Transform(line.EndPoint));
        }

        private IAdornerGeometry TransformPointCollection(IAdornerGeometry geometry, Matrix matrix)
        {
            var pointCollection = (PointCollection)geometry;
            return new PointCollection(matrix.TransformTo(pointCollection.Points));
        }

        private IAdornerGeometry TransformDopplerAnnotationPoint(IAdornerGeometry geometry, Matrix matrix)
        {
            var annotationPoint = (DopplerAnnotationPoint)geometry;
            // Only the position is moved; Invert and AngleCorrection are copied unchanged.
            return new DopplerAnnotationPoint(matrix.Transform(annotationPoint.Position), annotationPoint.Invert, annotationPoint.AngleCorrection);
        }

        private IAdornerGeometry TransformDopplerTrace(IAdornerGeometry geometry, Matrix matrix)
        {
            // Reads the trace through IDopplerTraceGeometry, and a geometry that does not
            // implement it yields an empty DopplerTraceGeometry. Trace type and average heart
            // cycle are copied as they are, while both trace lines and the cycle points are
            // transformed.
            var traceGeometry = geometry as IDopplerTraceGeometry;
            if (traceGeometry != null)
            {
                IReadableList<Point> maxPoints = matrix.TransformTo(traceGeometry.MaxTraceLine);
                IReadableList<Point> meanPoints = matrix.TransformTo(traceGeometry.MeanTraceLine);
                IReadableList<CardiacCycle> cycles = matrix.TransformTo(traceGeometry.CardiacCycles);
                return new DopplerTraceGeometry(traceGeometry.TraceType, traceGeometry.AvgHeartCycle, maxPoints, meanPoints, cycles, false);
            }
            return new DopplerTraceGeometry();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new GeometryTransformExtension());
        }
    }
}
