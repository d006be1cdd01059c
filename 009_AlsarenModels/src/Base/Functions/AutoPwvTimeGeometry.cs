using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// Pwv Time实体类
    /// </summary>
    public class AutoPwvTimeGeometry : IAutoPwvTimeGeometry
    {
        /// <summary>
        /// 心动周期对象集
        /// </summary>
        private NotificationList<HeartCycle> _heartCycles = new NotificationList<HeartCycle>();

        /// <summary>
        /// 心动周期集
        /// </summary>
        public IReadableList<HeartCycle> HeartCycles
        {
            get
            {
                return _heartCycles;
            }
        }

        /// <summary>
        /// Public fields, not properties, so changes to them raise no notification.
        /// </summary>
        public bool NeedFixed;

        public double RegionX;

        /// <summary>
        /// 构造
        /// </summary>
        public AutoPwvTimeGeometry()
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="heartCycles">心动周期集</param>
        public AutoPwvTimeGeometry(IEnumerable<HeartCycle> heartCycles)
        {
            // A new list instance is created, so anyone holding the old HeartCycles reference
            // keeps the old data.
            _heartCycles = new NotificationList<HeartCycle>(heartCycles);
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="heartCycles">心动周期集</param>
        /// <param name="needFixed">PWV标签是否需要固定</param>
        /// <param name="regionX">屏幕上热敏区X坐标</param>
        public AutoPwvTimeGeometry(IEnumerable<HeartCycle> heartCycles, bool needFixed, double regionX)
        {
            _heartCycles = new NotificationList<HeartCycle>(heartCycles);
            NeedFixed = needFixed;
            RegionX = regionX;
        }

        /// <summary>
        /// 重设测量结果集
        /// </summary>
        public void Reset()
        {
            _heartCycles.Clear();
        }

        /// <summary>
        /// 更新测量结果集
        /// </summary>
        /// <param name="heartCycles">心动周期集</param>
        public void Update(IEnumerable<HeartCycle> heartCycles)
        {
            // Update refills the existing list in place, like Reset, so subscribers to
            // the list are told of the change.
            var items = new List<HeartCycle>(heartCycles);
            _heartCycles.Clear();
            foreach (var heartCycle in items)
            {
                _heartCycles.Add(heartCycle);
            }
        }
    }
}
