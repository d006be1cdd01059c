/*
 * Holds waveform trace polylines read through TraceLine. The constructor and Update each build a
 * new list from the given lines, while Reset empties the current one.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// 波形描述
    /// </summary>
    public class PwvWaveGeometry : IPwvWaveGeometry
    {
        /// <summary>
        /// Reassigned by the constructor and Update, so it is not readonly.
        /// </summary>
        private NotificationList<IReadableList<DPoint>> _traceLine = new NotificationList<IReadableList<DPoint>>();

        /// <summary>
        /// trace的坐标点
        /// </summary>
        public IReadableList<IReadableList<DPoint>> TraceLine
        {
            get
            {
                return _traceLine;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public PwvWaveGeometry()
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="traceLines">traceLine坐标</param>
        public PwvWaveGeometry(IReadableList<IReadableList<DPoint>> traceLines)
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
        /// 更新波形坐标
        /// </summary>
        /// <param name="traceLines">坐标</param>
        public void Update(IReadableList<IReadableList<DPoint>> traceLines)
        {
            // The old list is emptied before the new one replaces it, so code still holding the
            // earlier TraceLine sees an empty list rather than the updated lines.
            Reset();
            _traceLine = new NotificationList<IReadableList<DPoint>>(traceLines);
        }
    }
}
