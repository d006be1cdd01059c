/*
 * Holds one process-wide date snapshot and its day-of-month text, both refreshed together by
 * RaiseChanged and announced through property-change notifications. Until RaiseChanged is first
 * called, each getter falls back to the live clock, so readers see the current time rather than
 * DateTime.MinValue or an empty string.
 */
#region Importing References

using System;
using Alsaren.Infrastructure.ViewModels;
using System.Linq.Expressions;
#endregion

namespace Alsaren.Services.SystemServices.SpecificSettings
{
    /// <summary>
    /// 当前日期.
    /// </summary>
    public class CurrentDate : NotificationObject
    {
        private static readonly CurrentDate _instance = new CurrentDate();

        /// <summary>
        /// 获取实例.
        /// </summary>
        public static CurrentDate Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// DateTime.MinValue marks "never set"; the Value getter returns DateTime.Now while the
        /// field still holds it.
        /// </summary>
        private DateTime _value = DateTime.MinValue;
        /// <summary>
        /// 获取或设置当前日期
        /// </summary>
        public DateTime Value
        {
            get
            {
                if (_value == DateTime.MinValue)
                {
                    return DateTime.Now;
                }
                return _value;
            }
            private set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        private string _day;
        /// <summary>
        /// 获取或设置当前日期的日
        /// </summary>
        public String Day
        {
            get
            {
                if (string.IsNullOrEmpty(_day))
                {
                    // Fallback to the live clock while no day has been stored; on the 5th of a
                    // month this returns "5".
                    return DateTime.Now.Day.ToString();
                }
                return _day;
            }
            private set
            {
                if (_day != value)
                {
                    _day = value;
                    RaisePropertyChanged(() => Day);
                }
            }
        }

        private CurrentDate()
        {

        }

        /// <summary>
        /// 更新
        /// </summary>
        public void RaiseChanged()
        {
            // Both setters are private, so this is the only way to change the values; each raises
            // PropertyChanged only when its new value differs from the stored one.
            Value = DateTime.Now;
            Day = DateTime.Now.Day.ToString();
        }
    }
}
