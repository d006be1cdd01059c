/*
 * Extension methods that map a point array, a point list or a list of cardiac cycles through a
 * Matrix. Each returns a new collection and only reads the source. GeometryTransformExtension uses
 * them to move adorner geometries into display coordinates.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Functions;

namespace vCloud.Windows.Extensions
{
    internal static class MatrixExtension
    {
        public static Point[] TransformTo(this Matrix matrix, Point[] sourcePoints)
        {
            // Null or empty input gives a new empty array, never null.
            if (sourcePoints == null || sourcePoints.Length == 0)
            {
                return new Point[0];
            }

            Point[] result = new Point[sourcePoints.Length];
            for (int i = 0; i < sourcePoints.Length; i++)
            {
                result[i] = matrix.Transform(sourcePoints[i]);
            }
            return result;
        }

        public static IReadableList<Point> TransformTo(this Matrix matrix, IReadableList<Point> sourcePoints)
        {
            // A new NotificationList is returned even for null or empty input, so callers always
            // get a list, possibly empty.
            var result = new NotificationList<Point>();
            if (sourcePoints != null && sourcePoints.Count > 0)
            {
                for (int i = 0; i < sourcePoints.Count; i++)
                {
                    result.Add(matrix.Transform(sourcePoints[i]));
                }
            }
            return result;
        }

        public static IReadableList<CardiacCycle> TransformTo(this Matrix matrix, IReadableList<CardiacCycle> sourceCycles)
        {
            var result = new NotificationList<CardiacCycle>();
            if (sourceCycles != null && sourceCycles.Count > 0)
            {
                for (int i = 0; i < sourceCycles.Count; i++)
                {
                    CardiacCycle sourceCycle = sourceCycles[i];
                    // The four points of each cycle are transformed and its Index is kept, so
                    // cycles stay in the same order with the same numbering.
                    result.Add(new CardiacCycle(
                        matrix.Transform(sourceCycle.SystoleStart),
                        matrix.Transform(sourceCycle.DiastoleEnd),
                        matrix.Transform(sourceCycle.PeakSystolic),
                        matrix.Transform(sourceCycle.MinimumAbsoluteVelocity),
                        sourceCycle.Index));
                }
            }
            return result;
        }
    }
}
