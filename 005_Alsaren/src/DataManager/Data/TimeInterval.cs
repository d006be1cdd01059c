namespace Alsaren.DataManager.Data
{
    /// <summary>
    /// Class representing a time interval.
    /// </summary>
    public struct TimeInterval
    {
        #region Static Variables

        /// <summary>
        /// Used to represent an empty interval.
        /// </summary>
        public static TimeInterval EmptyTimeInterval = new TimeInterval(IntervalType.Empty);

        /// <summary>
        /// Used to represent a time interval with
        /// invalid start and invalid end.
        /// </summary>
        public static TimeInterval Error = new TimeInterval(TimeStamp.ErrorTime, TimeStamp.ErrorTime);

        /// <summary>
        /// Used to represent a time interval
        /// for the whole timeline.
        /// </summary>
        public static TimeInterval WholeTimeAxis = new TimeInterval(TimeStamp.FirstTime, TimeStamp.LastTime);

        #endregion

        #region IntervalType

        /// <summary>
        /// Different types of intervals.
        /// </summary>
        internal enum IntervalType
        {
            /// <summary>
            /// Interval is valid.
            /// </summary>
            Valid,

            /// <summary>
            /// Interval is empty.
            /// </summary>
            Empty,

            /// <summary>
            /// Interval is infinite.
            /// </summary>
            Invalid,
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// TimeInterval() leaves both ends as default values with type Valid, so it is not the same
        /// as EmptyTimeInterval.
        /// </summary>
        private TimeStamp _start;
        private TimeStamp _end;

        /// <summary>
        /// Invalid here marks an interval that is open to the end of the timeline: Set chooses it
        /// when End is LastTime.
        /// </summary>
        private IntervalType _type;

        #endregion

        #region Properties

        /// <summary>
        /// Property to Get/Set the StartTime of the interval.
        /// </summary>
        public TimeStamp Start
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
            }
        }

        /// <summary>
        /// Property to Get/Set the EndTime of the interval.
        /// </summary>
        public TimeStamp End
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
            }
        }

        #endregion

        #region Constructor

        TimeInterval(IntervalType type)
		{
            _type = type;
            // Dummy endpoints are always replaced: by Set for a valid interval, and by nothing for
            // EmptyTimeInterval, whose ends stay Dummy.
            _start = TimeStamp.Dummy;
            _end = TimeStamp.Dummy;
        }

        /// <summary>
        /// Constructor for TimeInterval.
        /// </summary>
        /// <param name="start">Start seconds for this interval.</param>
        /// <param name="end">End seconds for this interval.</param>
        public TimeInterval(double start, double end) : this(new TimeStamp(start), new TimeStamp((end)))
		{
		}

        /// <summary>
        /// Constructor for TimeInterval.
        /// </summary>
        /// <param name="start">Start time for this interval.</param>
        /// <param name="end">End time for this interval.</param>
        public TimeInterval(TimeStamp start, TimeStamp end) : this(IntervalType.Valid)
        {
            Set(start, end);
        }

        #endregion

        #region Operator Overloading

        /// <summary>
        /// == equal between 2 time stamps 
        /// </summary>
        /// <returns>The equal to.</returns>
        /// <param name="a">The first interval.</param>
        /// <param name="b">The second interval.</param>
        public static bool operator ==(TimeInterval a, TimeInterval b)
        {
            // Compares only the endpoints and not the type. An empty interval made by Set has
            // ErrorTime ends, and those equal Error.
            return a.Start == b.Start &&
                      a.End == b.End;
        }

        /// <summary>
        /// Differents from.
        /// </summary>
        /// <returns>The from.</returns>
        /// <param name="a">The first interval.</param>
        /// <param name="b">The second interval.</param>
        public static bool operator !=(TimeInterval a, TimeInterval b)
        {
            return a.Start != b.Start ||
                      a.End != b.End;
        }
        #endregion
        

        #region Methods

        /// <summary>
        /// Function checks if there is a match for the given time.
        /// </summary>
        /// <returns><c>true</c>, if match time was contained, <c>false</c> otherwise.</returns>
        /// <param name="t">Time to match.</param>
        public bool Contains(TimeStamp t)
        {
            // LastTime lies outside every interval except an open-ended one, and ErrorTime is
            // never contained.
            if (IsEmpty() || (!IsInfinite() && t == TimeStamp.LastTime) || t == TimeStamp.ErrorTime)
            {
                return false;
            }

            // End is inclusive; an open-ended interval skips the end check.
            if (IsInfinite() || End >= t)
            {
                if (Start <= t)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Function returns whether interval is empty.
        /// </summary>
        public bool IsEmpty()
        {
			return _type == IntervalType.Empty;
        }

        /// <summary>
        /// Function returns length of interval in seconds.
        /// </summary>
        /// <returns>Length.</returns>
        public double Length()
        {
            if (IsEmpty())
                return -1e22;

            if (IsInfinite())
                return 1e+21;

            return (double)(End - Start);
        }

        /// <summary>
        /// Function returns whether interval is infinite.
        /// </summary>
        /// <returns><c>true</c>, if this TimeInterval is infinite, <c>false</c> otherwise.</returns>
        bool IsInfinite()
        {
			return _type == IntervalType.Invalid;
        }

        /// <summary>
        /// Function to check whether the given interval
        /// is within this interval.
        /// </summary>
        /// <param name="interval">TimeInterval to check.</param>
        public bool Contains(TimeInterval interval)
        {
            return Contains(interval.Start) && Contains(interval.End);
        }

        /// <summary>
        /// Function intersect current interval with input argument.
        /// 即返回两个TimeInterval的交集
        /// </summary>
        /// <param name="interval">Interval to intersect with.</param>
        public TimeInterval Intersect(TimeInterval interval)
        {
            if (interval.IsEmpty() || IsEmpty())
            {
                return EmptyTimeInterval;
            }

            // Point intervals are handled first so that a zero-length interval inside the other
            // one is returned unchanged.
            if (interval.Length() == 0 && Contains(interval))
            {
                return interval;
            }

            if (Length() == 0 && interval.Contains(this))
            {
                return this;
            }

            // Takes the later start and the earlier end; if these cross, the intersection is
            // empty.
            TimeStamp startTime = Start.Time > interval.Start.Time ? Start : interval.Start;
            TimeStamp endTime = End.Time < interval.End.Time ? End : interval.End;

            if (startTime.IsLast() || endTime.IsFirst() || startTime > endTime)
            {
                return EmptyTimeInterval;
            }
            return new TimeInterval(startTime, endTime);
        }

        /// <summary>
        /// Sets the specified start time and end time.
        /// </summary>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        public void Set(TimeStamp startTime, TimeStamp endTime)
        {
            Start = startTime;
            End = endTime;
            _type = IntervalType.Valid;


            // ErrorTime at either end, or a start at LastTime, makes the interval empty. Otherwise
            // reversed bounds are swapped: Set(5, 2) stores 2 to 5.
            if (Start == TimeStamp.ErrorTime || Start == TimeStamp.LastTime || End == TimeStamp.ErrorTime)
            {
                _type = IntervalType.Empty;               
            }else if( Start > End)
            {
                Start = endTime;
                End = startTime;
            }
            

            if (_type == IntervalType.Empty)
            {
                Start = TimeStamp.ErrorTime;
                End = TimeStamp.ErrorTime;
            }
            // Checked last, so an open end overrides Valid. An empty interval never reaches it
            // because its End is ErrorTime.
            if (End == TimeStamp.LastTime)
            {
                _type = IntervalType.Invalid;
            }
        }

        /// <summary>
        /// Creates an interval with covering the smallest interval that covers both
        /// this interval and the interval(s) given as input.
        /// </summary>
        /// <param name="interval">Interval to create time interval with.</param>
        public TimeInterval CoveringInterval(TimeInterval interval)
        {
            // Starts as a default-constructed interval, but every branch either assigns it or
            // calls Set on it.
            var returnInterval = new TimeInterval();

            if (IsEmpty())
            {
                // if local interval is empty return interval
                returnInterval = interval;
            }
            else if (interval.IsEmpty())
            {
                // if interval is empty return local interval
                returnInterval = this;
            }
            else if (IsInfinite() || interval.IsInfinite())
            {
                // If either side is open-ended, the result runs from the earlier start to
                // LastTime.
                returnInterval.Set(Start < interval.Start ? Start : interval.Start, TimeStamp.LastTime);
            }
            else
            {
                TimeStamp startTime = Start < interval.Start ? Start : interval.Start;
                TimeStamp endTime = End > interval.End ? End : interval.End;
                returnInterval.Set(startTime, endTime);
            }

            return returnInterval;
        }

        /// <summary>
        /// 计算当前时间点所在的比例[0,1]
        /// </summary>
        /// <param name="t">Time in seconds.</param>
        /// <returns>The ratio of the time within the interval.</returns>
        public double Ratio(double t)
        {
            // Guards against dividing by zero or a negative length. It does not catch open-ended
            // intervals, where Length is the 1e+21 sentinel and the ratio comes out close to 0.
            if (Start >= End)
            {
                return -1e22;
            }
            // Example: for the interval 2 to 6, Ratio(3) = (3-2)/4 = 0.25. A value of t outside
            // the interval gives a ratio below 0 or above 1.
            return (t - Start.Time) / Length();
        }

        /// <summary>
        /// A readable function to test whether a given time range
        /// covers a time stamp range.
        /// </summary>
        /// <returns><c>true</c>, if the given interval is covered, <c>false</c> otherwise.</returns>
        /// <param name="myInterval">My interval.</param>
        public bool Covers(TimeInterval myInterval)
        {
            return Contains(myInterval);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="Alsaren.DataManager.Data.TimeInterval"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="Alsaren.DataManager.Data.TimeInterval"/>.</returns>
        public override string ToString()
        {
            return string.Format("(Start:{0}, End:{1})", Start, End);
        }
	#endregion
    }
}
