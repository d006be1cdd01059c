/*
 * Two mutable geometry holders. One keeps a region's curve points in a notification list; the
 * other keeps a rectangle plus a gray value and the point where it was taken. Each can be replaced
 * through Update or restored to its empty state through Reset.
 */
using System.Collections.Generic;

namespace Alsaren.Models.Base.Functions
{
    public class MamCurveRegionGeometry : IMamCurveRegionGeometry
    {
        protected readonly Infrastructure.Collections.NotificationList<DataTypes.DPoint> _points;
        /// <summary>
        /// Exposes the same list instance read-only, so later Update or Reset calls show through
        /// it.
        /// </summary>
        public Infrastructure.Collections.IReadableList<DataTypes.DPoint> Points => _points;

        public MamCurveRegionGeometry()
        {
            _points = new Infrastructure.Collections.NotificationList<DataTypes.DPoint>(null, 4);
        }

        public MamCurveRegionGeometry(Infrastructure.Collections.IReadableList<DataTypes.DPoint> points):this()
        {
            if (points != null)
            {
                _points.AddRange(points);
            }
        }

        public void Reset()
        {
            _points.Clear();
        }

        /// <summary>
        /// Replaces the points rather than appending; a null argument leaves the region empty.
        /// </summary>
        public void Update(Infrastructure.Collections.IReadableList<DataTypes.DPoint> points)
        {
            Reset();
            if (points != null)
            {
                _points.AddRange(points);
            }
        }

    }

    public class HistogramRectGeometry : IHistogramRectGeometry
    {
        private DataTypes.DRect _rect;
        public DataTypes.DRect Rect => _rect;

        private int _gray;
        public int Gray => _gray;

        private DataTypes.DPoint _grayPosition;
        public DataTypes.DPoint GrayPosition => _grayPosition;


        public HistogramRectGeometry()
        {
            _rect = new DataTypes.DRect();
            _gray = 0;
            _grayPosition = new DataTypes.DPoint();
        }

        public HistogramRectGeometry(DataTypes.DRect rect, int gray, DataTypes.DPoint grayPosition)
        {
            _rect = rect;
            _gray = gray;
            _grayPosition = grayPosition;
        }

        /// <summary>
        /// Changes only the rectangle; the gray value and its position stay as they were.
        /// </summary>
        public void Update(DataTypes.DRect rect)
        {
            _rect = rect;
        }

        public void Update(int gray, DataTypes.DPoint grayPosition)
        {
            _gray = gray;
            _grayPosition = grayPosition;
        }

        /// <summary>
        /// Restores the same values the parameterless constructor sets.
        /// </summary>
        public void Reset()
        {
            _rect = new DataTypes.DRect();
            _gray = 0;
            _grayPosition = new DataTypes.DPoint();
        }
    }
}
