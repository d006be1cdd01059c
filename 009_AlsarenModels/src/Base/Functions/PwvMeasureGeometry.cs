/*
 * Holds PWV measurement result points in a list exposed read-only through Points. Construction and
 * Update copy the given points in, Update after clearing. The same list instance is kept
 * throughout, so a reference taken from Points reflects later updates.
 */
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// PWV测量结果图形
    /// </summary>
    public class PwvMeasureGeometry : IPwvMeasureGeometry
    {
        /// <summary>
        /// PWV测量结果坐标点
        /// </summary>
        private readonly NotificationList<DPoint> _points = new NotificationList<DPoint>();

        /// <summary>
        /// PWV测量结果坐标点
        /// </summary>
        public IReadableList<DPoint> Points
        {
            get
            {
                return _points;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public PwvMeasureGeometry()
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="points">PWV测量点集</param>
        public PwvMeasureGeometry(IReadableList<DPoint> points)
            : this()
        {
            // A null argument leaves the list empty rather than failing.
            if (points != null)
            {
                _points.AddRange(points);
            }
        }

        /// <summary>
        /// 重置PWV测量点集
        /// </summary>
        public void Reset()
        {
            _points.Clear();
        }

        /// <summary>
        /// 更新PWV测量点集
        /// </summary>
        /// <param name="points">PWV测量点集</param>
        public void Update(IReadableList<DPoint> points)
        {
            // Clearing first makes Update a full replacement; given null, it acts as Reset.
            Reset();
            if (points != null)
            {
                _points.AddRange(points);
            }
        }
    }
}
