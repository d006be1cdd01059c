/*
 * Holds vessel trace polylines behind TraceLine. Unlike the geometries that refill one list, the
 * constructor and Update here install a new list built from the argument.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// Pwv VesselGeometry
    /// </summary>
    public class PwvVesselGeometry : IPwvVesselGeometry
    {
        /// <summary>
        /// Not readonly, because the constructor and Update replace it.
        /// </summary>
        private NotificationList<IReadableList<DPoint>> _traceLine = new NotificationList<IReadableList<DPoint>>();
        /// <summary>
        /// 血管线轨迹
        /// </summary>
        public IReadableList<IReadableList<DPoint>> TraceLine
        {
            get
            {
                return _traceLine;
            }
        }

        public PwvVesselGeometry()
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="traceLines">traceLine</param>
        public PwvVesselGeometry(IReadableList<IReadableList<DPoint>> traceLines)
            : this()
        {
            _traceLine = new NotificationList<IReadableList<DPoint>>(traceLines);
        }

        /// <summary>
        /// 重设Geometry
        /// </summary>
        public void Reset()
        {
            _traceLine.Clear();
        }

        /// <summary>
        /// 更新traceLines
        /// </summary>
        /// <param name="traceLines">血管线轨迹</param>
        public void Update(IReadableList<IReadableList<DPoint>> traceLines)
        {
            // Reset clears the current list first, and then a new instance takes its place. A
            // reference obtained from TraceLine before the call keeps the emptied old list, not
            // the new lines.
            Reset();
            _traceLine = new NotificationList<IReadableList<DPoint>>(traceLines);
        }
    }
}
