using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Alsaren.DataManager.Data
{
    /// <summary>时间戳，内部以秒为单位
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TimeStamp : IConvertible
    {
        /// <summary>
        /// Raw seconds, read through Time or the implicit double conversion.
        /// </summary>
        double _timeStamp;
        const double _FirstTime = -1e21;
        const double _LastTime = 1e21;
        const double _ZeroTime = 0;
        /// <summary>
        /// The error sentinel lies below the first sentinel, so an ordinary numeric comparison puts
        /// an error stamp before every other time.
        /// </summary>
        const double _ErrorTime = -1e22;
        public static TimeStamp FirstTime = new TimeStamp(TimeStamp._FirstTime);
        public static TimeStamp LastTime = new TimeStamp(TimeStamp._LastTime);
        public static TimeStamp Zero = new TimeStamp(TimeStamp._ZeroTime);
        public static TimeStamp ErrorTime = new TimeStamp(TimeStamp._ErrorTime);
        /// <summary>
        /// StaticTime carries the same value as ErrorTime, so IsError is true for it and ToString
        /// prints "&lt;Error&gt;".
        /// </summary>
        public static TimeStamp StaticTime = new TimeStamp(TimeStamp._ErrorTime);
        private static TimeStamp Error = new TimeStamp(TimeStamp._ErrorTime);
        /// <summary>
        /// default(TimeStamp) holds 0 seconds, the same time as Zero.
        /// </summary>
        public static TimeStamp Dummy = default(TimeStamp);
        /// <summary> 时间戳的精度，浮点数比较时的阈值
        /// </summary>
        public const double TimeStampZeroLimit = 0.000001;
        public double Time
        {
            get{return _timeStamp;}
        }

        public TimeStamp(double t)
        {
            // A struct constructor must assign every field before it calls an instance method, so
            // this assignment is what allows Set to run next.
            _timeStamp = t;

            Set(t);
        }


        public static bool operator ==(TimeStamp a, TimeStamp b)
        {
            // Equal when the two stamps are less than 1e-6 seconds apart, e.g. 1.0000005 equals
            // 1.0.
            return (Math.Abs(a._timeStamp - b._timeStamp) < TimeStampZeroLimit);
        }

        public static bool operator !=(TimeStamp a, TimeStamp b)
        {
            return !(a == b);
        }

        public static bool operator ==(TimeStamp a, double t)
        {
            return (Math.Abs(a._timeStamp - t) < TimeStampZeroLimit);
        }

        public static bool operator !=(TimeStamp a, double t)
        {
            return !(a == t);
        }

        public static TimeStamp operator +(TimeStamp a, double t)
        {
            // The offset is wrapped in a TimeStamp so that t itself can be tested against the
            // sentinels; a raw t beyond ±1e21 is clamped here.
            var timeStamp = new TimeStamp(t);
            // With neither side error, last plus anything but first stays last (Last - 5 gives
            // Last), and first plus anything but last stays first. Last + First falls through to
            // the plain sum, 0. An error operand also falls through; -1e22 + 5 rounds back to
            // -1e22 in double, so small offsets keep it error.
            if (!a.IsError() && !timeStamp.IsError())
            {
                if (a.IsLast() || timeStamp.IsLast())
                {
                    if (!a.IsFirst() && !timeStamp.IsFirst())
                    {
                        return new TimeStamp(TimeStamp._LastTime);
                    }
                }
                else if (a.IsFirst() || timeStamp.IsFirst())
                {
                    return FirstTime;
                }
            }

            // The constructor clamps the sum, so 9e20 + 2e20 becomes the last sentinel.
            return new TimeStamp(a._timeStamp + t);
        }

        public static TimeStamp operator +(TimeStamp a, TimeStamp t)
        {
            return a + t._timeStamp;
        }

        public static TimeStamp operator -(TimeStamp a, double t)
        {
            // Subtraction is addition of the negated offset, so the sentinel rules of + apply to
            // it too.
            return a + -t;
        }

        public static TimeStamp operator -(TimeStamp a, TimeStamp t)
        {
            return a + -t._timeStamp;
        }

        public static implicit operator double(TimeStamp a)
        {
            return a.Time;
        }

        public bool IsError()
        {
            // Sentinel tests use the tolerant ==, so any value within 1e-6 of a sentinel counts as
            // that sentinel.
            return this == _ErrorTime;
        }

        public bool IsLast()
        {
            return this == _LastTime;
        }

        public bool IsFirst()
        {
            return this == _FirstTime;
        }

        void Set(double value)
        {
            _timeStamp = value;
            // Sentinel values pass through unchanged; the error value sits below -1e21, so without
            // this guard it would be raised to the first sentinel.
            if (!IsLast() && !IsError() && !IsFirst())
            {
                if (value > _LastTime)
                {
                    _timeStamp = _LastTime;
                }
                else if (value < _FirstTime)
                {
                    _timeStamp = _FirstTime;
                }
            }
        }

        internal static double Tolerance()
        {
            return TimeStampZeroLimit;
        }

        /// <summary> 更新时间戳，取两者较小的那个
        /// </summary>
        public void DecreaseTo(TimeStamp t)
        {
            // An error stamp adopts t outright, even when t is also error; otherwise an error t is
            // ignored. Because this mutates the struct, calling it on a copy, such as a value
            // returned from a property, changes only that copy.
            if (IsError())
            {
                _timeStamp = t._timeStamp;
            }
            else if(!t.IsError())
            {
                // The comparison is tolerant: t must be lower by more than 1e-6 to replace the
                // stored time.
                if (t < _timeStamp)
                {
                    _timeStamp = t._timeStamp;
                }
            }
        }

        /// <summary> 更新时间戳，取两者较大的那个
        /// </summary>
        public void IncreaseTo(TimeStamp t)
        {
            if (IsError())
            {
                _timeStamp = t._timeStamp;
            }
            else if (!t.IsError()) 
            {
                // As in DecreaseTo, t must exceed the stored time by more than 1e-6 to replace it.
                if (t > _timeStamp)
                {
                    _timeStamp = t._timeStamp;
                }
            }
        }

        public override string ToString()
        {
            string s;
            if (this == _FirstTime)
            {
                s = "<First>";
            }
            else if (this == _LastTime)
            {
                s = "<Last>";
            }
            else if (this == _ErrorTime)
            {
                s = "<Error>";
            }
            else
            {
                // Ordinary times print with five decimals, e.g. 1.5 becomes "<1.50000>".
                s = string.Format("<{0:F5}>", Time);
            }
            return s;
        }

        public static bool operator >(TimeStamp a, double t)
        {
            // Greater only beyond the tolerance, so 1.0000005 > 1.0 is false.
            return (a._timeStamp > t + TimeStampZeroLimit);
        }

        public static bool operator >(TimeStamp a, TimeStamp t)
        {
            return a > t._timeStamp;
        }

        public static bool operator <(TimeStamp a, double t)
        {
            return (a._timeStamp < t - TimeStampZeroLimit);
        }

        public static bool operator <(TimeStamp a, TimeStamp t)
        {
            return a < t._timeStamp;
        }

        public static bool operator <=(TimeStamp a, TimeStamp t)
        {
            // This is the negation of >, so times within 1e-6 of each other satisfy both <= and
            // >=.
            return !(a > t._timeStamp);
        }

        public static bool operator >=(TimeStamp a, TimeStamp t)
        {
            return !(a < t._timeStamp);
        }

        public static bool operator <=(TimeStamp a, double t)
        {
            return !(a > t);
        }

        public static bool operator >=(TimeStamp a, double t)
        {
            return !(a < t);
        }

        public static TimeStamp operator *(TimeStamp a, double t)
        {
            // Goes through the constructor, so a product beyond ±1e21 is clamped to a sentinel; a
            // sentinel multiplied by a factor is treated as an ordinary number, e.g. Last * 0.5
            // gives 5e20.
            return new TimeStamp(a.Time * t);
        }

        public static TimeStamp operator /(TimeStamp a, double b)
        {
            // A divisor that NumericExtension.NearlyEqual judges equal to zero yields the error
            // stamp instead of an infinite or NaN time.
            if (!NumericExtension.NearlyEqual(b, 0.0))
            {
                return new TimeStamp(a.Time / b);
            }
            return Error;
        }

        public static TimeStamp operator /(TimeStamp a, TimeStamp b)
        {
            return a / b.Time;
        }
public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public double ToDouble(IFormatProvider provider)
        {
            return (double)this;
        }

        public short ToInt16(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public int ToInt32(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public long ToInt64(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public string ToString(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }
    }
}
